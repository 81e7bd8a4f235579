/*
 * Applies a border style to a cell range on a named sheet of an NPOI workbook, then writes the
 * workbook back to disk when the book's settings ask for it. Execute runs in a fixed order: load
 * the workbook from FileName, find the sheet, set the borders, optimize HSSF cell styles, then
 * save. Every step works on the same in-memory workbook object, so the save has to come last to
 * capture the border changes.
 */
using System;
using Activities.Office.Excel.Enums;
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("ExcelSetBorder_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("ExcelSetBorder_Representation", typeof(Resources))]
    [LocalizableDescription("ExcelSetBorder_Description", typeof(Resources))]
    [PathIndex(new[] { 60, 20, 120 })]
    internal class SetBorder : ExcelActivityWithListBase
    {
        /// <summary>
        /// Specified cell range.
        /// </summary>
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public VALVINOR.Core.CustomProperty.ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        /// <summary>
        /// Specify how borders will be applyed to specified cells ranges.
        /// </summary>
        [LocalizableScreenName("Excel_CellBorder_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_CellBorder_Description", typeof(ExcelCellProperties.Properties.Resources))]
        public CellBorderType CellBorder { get; set; } = CellBorderType.All;

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            NPOI.SS.UserModel.IWorkbook npoiWorkbook = FileName.GetNpoiWorkbook(true);
            var npoiSheet = ExcelHelper.GetSheetByName(npoiWorkbook, SheetName, true);
            // CellBorder defaults to All; the range and the border kind go to the helper
            // unchanged, and the helper does the per-cell work.
            ExcelHelper.SetBorderToRange(npoiSheet, Range, CellBorder);

            // skipping HSSF file as it doesn't requires that refreshing
            if (npoiWorkbook is NPOI.HSSF.UserModel.HSSFWorkbook hssfWorkbook)
            {
                // Only legacy .xls workbooks (HSSFWorkbook) reach this call; .xlsx workbooks go
                // straight to the save check.
                ExcelHelper.HssfOptimizeCellStyle(hssfWorkbook);
            }

            if (FileName.NeedSaveAfterWork)
            {
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }
    }
}
