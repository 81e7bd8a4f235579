/*
 * Applies a set of cell properties to a cell range on a named sheet and saves the workbook when
 * FileName requires it. Execute does not look up the sheet itself; it passes the workbook, sheet
 * name, range and properties to ExcelHelper.SetRangeStyle, which finds the sheet. Afterwards, .xls
 * workbooks get their cell styles optimized before the optional save.
 */
using System;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Activities.Office.Excel.Helpers;
using ExcelCellProperties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("Excel_SetFormat_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_SetFormat_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("Excel_SetFormat_Representation", typeof(ExcelCellProperties.Properties.Resources))]
    [PathIndex(new[] { 60, 20, 110 })]
    public class SetFormat : ExcelActivityWithListBase
    {
        /// <summary>
        /// CellProperties.
        /// </summary>
        [LocalizableScreenName("Excel_CellProperties_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_SetCellProperties_Description", typeof(ExcelCellProperties.Properties.Resources))]
        public CellProperties CellProperties { get; set; }

        /// <summary>
        /// Range - the full range of cells, for example - A1:A8.
        /// </summary>
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(ExcelCellProperties.Properties.Resources))]
        public VALVINOR.Core.CustomProperty.ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            // reading sheet
            IWorkbook npoiWorkbook = FileName.GetNpoiWorkbook(false);
            // CellProperties has no default, so it arrives null unless set, and Range is not
            // marked required; how those cases end is decided inside SetRangeStyle.
            ExcelHelper.SetRangeStyle(npoiWorkbook, SheetName, Range, CellProperties);

            // skipping HSSF file, as it doesn't requires that refreshing
            if (npoiWorkbook is HSSFWorkbook hssfWorkbook)
            {
                // Runs for HSSF (.xls) workbooks only; .xlsx workbooks skip it and go to the save
                // check.
                ExcelHelper.HssfOptimizeCellStyle(hssfWorkbook);
            }

            if (FileName.NeedSaveAfterWork)
            {
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }
    }
}
