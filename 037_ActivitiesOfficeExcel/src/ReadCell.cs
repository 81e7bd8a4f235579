/*
 * Activity that reads one cell and returns it as a string, either as its formula text or as its
 * value text. Option 0 finds the cell by an A1-style name. Any other option finds it by row and
 * column numbers. The Options attributes show each address property only under its option.
 * GetRepresentation supplies the option-specific display text.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Core.Interfaces;
using ExcelCellProperties.Properties;
using Microsoft.Win32;
using System.Security.AccessControl;
using ActivityResources = Activities.Office.Excel.Properties.Resources;

namespace Activities.Office.Excel
{
    [LocalizableScreenName(nameof(Resources.Excel_ReadCell_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Excel_ReadCell_Description), typeof(Resources))]
    [LocalizableOptionsDescriptions(typeof(ActivityResources), new[] { nameof(ActivityResources.ExcelReadCell_Option0_Description), nameof(ActivityResources.ExcelReadCell_Option1_Description) })]
    [LocalizableOptionList(typeof(ActivityResources), new[] { nameof(ActivityResources.ExcelReadCell_Option0), nameof(ActivityResources.ExcelReadCell_Option1) })]
    [PathIndex(new int[] { 60, 20, 30 })]
    public class ReadCell : ExcelActivityWithListBase
    {
        // Selects formula text instead of the displayed value, under both options.
        [LocalizableScreenName(nameof(Resources.Excel_IsFormula_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_IsFormula_Description), typeof(Resources))]
        [IsRequired(true)]
        public bool IsFormula { get; set; }

        [LocalizableScreenName(nameof(ActivityResources.ReadCell_CellValue_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.ReadCell_CellValue_Description), typeof(ActivityResources))]
        [IsOut(true, false)]
        public string Result { get; set; }

        [LocalizableScreenName(nameof(Resources.Excel_Cell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_Cell_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(new int[] { 0 })]
        public ExcelCellSelector Cell { get; set; } = Resources.Excel_Sample_Cell;

        // Defaults to 1 and is passed to the helper unchanged; RowNumber and ColNumber are used
        // only when the option is not 0.
        [LocalizableScreenName(nameof(Resources.Excel_RowNumber_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_RowNumber_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(new int[] { 1 })]
        public int RowNumber { get; set; } = 1;

        [LocalizableScreenName(nameof(Resources.Excel_ColNumber_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_ColNumber_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(new int[] { 1 })]
        public int ColNumber { get; set; } = 1;

        // The workbook is loaded for reading only and nothing is saved. Only optionID 0 uses the
        // cell name, so a null or any other value falls into the index branch.
        public override void Execute(int? optionID)
        {
            var sheet = ExcelHelper.GetSheetByName(FileName.GetNpoiWorkbook(false), SheetName);

            // Get Cell by Name
            if (optionID == 0)
            {
                if (IsFormula)
                    Result = ExcelHelper.GetCellFormulaByName(sheet, Cell);
                else
                    Result = ExcelHelper.GetCellValueAsString(sheet, Cell);
            }

            else // Get cell by Indexes
            {
                if (IsFormula)
                    Result = ExcelHelper.GetCellFormulaByIndexes(sheet, RowNumber, ColNumber);
                else
                    Result = ExcelHelper.GetCellValueAsString(sheet, RowNumber, ColNumber);
            }
        }

        // Options 0 and 1 have their own text, while any other value, including null, gets an
        // empty string.
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0: return Activities.Office.Excel.Properties.Resources.ReadCell_Option0_Representation;
                case 1: return ActivityResources.ExcelReadCell_Option1_Representation;
                default: return string.Empty;
            }
        }
    }
}
