/*
 * Writes one value or formula into a single cell of a named sheet, locating the cell by an address
 * like A7 (option 0) or by row and column numbers (any other option). IsFormula decides whether
 * Value goes to ExcelHelper.SetCellFormula as text or to SetCellValue as the original object,
 * which gives four helper calls in all. The workbook is loaded from FileName, changed in memory,
 * and written back only when FileName.NeedSaveAfterWork is set.
 */
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("Excel_WriteCell_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_WriteCell_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableOptionsDescriptions(typeof(Resources), new[] { "ExcelWriteCell_Option0_Description", "ExcelWriteCell_Option1_Description" })]
    [LocalizableOptionList(typeof(Resources), new[] { "ExcelWriteCell_Option0", "ExcelWriteCell_Option1" })]
    [PathIndex(new[] { 60, 20, 70 })]
    public class WriteCell : ExcelActivityWithListBase
    {
        /// <summary>
        /// Represent a cell address (example 'A7').
        /// </summary>
        [LocalizableScreenName("Excel_Address_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_Address_Description", typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
        public VALVINOR.Core.CustomProperty.ExcelCellSelector Address { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Cell;

        /// <summary>
        /// A specific cell row number.
        /// </summary>
        [LocalizableScreenName("Excel_RowNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_RowNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int RowNumber { get; set; } = 1;

        /// <summary>
        /// A specific cell column number.
        /// </summary>
        [LocalizableScreenName("Excel_ColNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_ColNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int ColNumber { get; set; } = 1;

        /// <summary>
        /// A value indication that we should enter a formula into the cell.
        /// </summary>
        [LocalizableScreenName("Excel_IsFormula_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_IsFormula_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public bool IsFormula { get; set; }

        /// <summary>
        /// Cell value.
        /// </summary>
        [LocalizableScreenName("Excel_WriteValue_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_WriteValue_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public object Value { get; set; }

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            var npoiWorkbook = FileName.GetNpoiWorkbook(true);
            var npoiSheet = ExcelHelper.GetSheetByName(npoiWorkbook, SheetName, true);

            // Option 0 reads Address. Every other option value, including null, reads RowNumber
            // and ColNumber, which both default to 1.
            switch (optionID)
            {
                case 0:
                    if (IsFormula)
                    {
                        // The formula is sent as Value.ToString(), so a number 5 becomes "5", and
                        // a null Value throws NullReferenceException before the cell is touched.
                        ExcelHelper.SetCellFormula(npoiSheet, Address, Value.ToString());
                    }
                    else
                    {
                        // In value mode the object is passed as is, so its runtime type is still
                        // visible to the helper.
                        ExcelHelper.SetCellValue(npoiSheet, Address, Value);
                    }

                    break;
                default:
                    if (IsFormula)
                    {
                        // This branch uses the same text conversion as the address branch: with
                        // RowNumber 3, ColNumber 2 and Value "SUM(A1:A2)", that formula text goes
                        // to the cell at row 3, column 2, as the helper numbers them.
                        ExcelHelper.SetCellFormula(npoiSheet, RowNumber, ColNumber, Value.ToString());
                    }
                    else
                    {
                        ExcelHelper.SetCellValue(npoiSheet, RowNumber, ColNumber, Value);
                    }

                    break;
            }

            // Skipping the save leaves the written cell only in the in-memory workbook.
            if (FileName.NeedSaveAfterWork)
            {
                // saving NPOI workbook
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }

        /// <inheritdoc />
        public override string GetRepresentation(int? optionID)
        {
            // Only 0 and 1 have display text. Any other value returns an empty string, even though
            // Execute still writes by row and column for it.
            return optionID switch
            {
                0 => Resources.WriteCell_Option0_Representation,
                1 => Resources.ExcelWriteCell_Option1_Representation,
                _ => string.Empty,
            };
        }
    }
}
