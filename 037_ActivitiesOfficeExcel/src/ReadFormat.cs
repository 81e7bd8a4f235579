/*
 * Activity that reads cell formatting from a workbook. Option 0 returns the style of one cell as a
 * CellProperties object. Option 1 returns a dictionary of CellProperties for a range, keyed by
 * string. The Options attributes pair each input and output with its option. Execute fills only
 * the output that matches the chosen option.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using System;
using System.Collections.Generic;
using System.Linq;
using NPOIExcel = NPOI.SS.UserModel;
using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
using ExcelCellProperties;

[assembly: CLSCompliant(false)]
namespace Activities.Office.Excel
{
    [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_ReadFormat_ScreenName), typeof(ExcelCellPropRes))]
    [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ReadFormat_Description), typeof(ExcelCellPropRes))]
    [LocalizableOptionList(typeof(ExcelCellPropRes), new[] { nameof(ExcelCellPropRes.Excel_ReadFormat_Option0), nameof(ExcelCellPropRes.Excel_ReadFormat_Option1) })]
    [LocalizableOptionsDescriptions(typeof(ExcelCellPropRes), new[] { nameof(ExcelCellPropRes.Excel_ReadFormat_OptionDescription0), nameof(ExcelCellPropRes.Excel_ReadFormat_OptionDescription1) })]
    [PathIndex(new int[] { 60, 20, 50 })]
    public class ReadFormat : ExcelActivityWithListBase
    {
        // Filled only under option 0; under option 1 it keeps whatever value it had before.
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_CellProperties_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ReadCellProperties_Description), typeof(ExcelCellPropRes))]
        [Options(new int[] { 0 })]
        [IsOut(true, false)]
        public CellProperties CellStyles { get; set; }

        // Filled only under option 1 from the range lookup.
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_CellsStyles_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_CellsStyles_Description), typeof(ExcelCellPropRes))]
        [Options(new int[] { 1 })]
        [IsOut(true, false)]
        public Dictionary<string, CellProperties> CellsStyles { get; set; }

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_Cell_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_Cell_Description), typeof(ExcelCellPropRes))]
        [IsRequired(true)]
        [Options(new int[] { 0 })]
        public ExcelCellSelector Cell { get; set; } = ExcelCellPropRes.Excel_Sample_Cell;

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_Range_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_Range_Description), typeof(ExcelCellPropRes))]
        [IsRequired(true)]
        [Options(new int[] { 1 })]
        public ExcelCellRangeSelector Range { get; set; } = ExcelCellPropRes.Excel_Sample_Range;

        // Both branches require optionID to have a value, so a null option reads nothing and
        // leaves both outputs unchanged.
        public override void Execute(int? optionID)
        {
            var wb = this.FileName.GetNpoiWorkbook(false);

            if (optionID.HasValue && optionID == 0)
            {
                // A colon in the selector text means a range such as "A1:B2" was given, which
                // option 0 rejects before any style is read.
                if (Cell.ToString().Contains(":"))
                {
                    throw new ArgumentException(ExcelCellPropRes.Excel_ReadFormat_ErrorCellNotRange);
                }
                this.CellStyles = ExcelHelper.GetCellStyle(wb, SheetName, Cell);
            }
            else if (optionID.HasValue && optionID == 1)
                this.CellsStyles = ExcelHelper.GetRangeStyle(wb, SheetName, Range);
        }

        // A null option shares option 0's text, while values other than 0 or 1 give an empty
        // string.
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case null:
                case 0: return ExcelCellPropRes.Excel_ReadFormat_Representation_Option0;
                case 1: return ExcelCellPropRes.Excel_ReadFormat_Representation_Option1;
                default: return string.Empty;
            }
        }
    }
}
