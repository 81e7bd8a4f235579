/*
 * Copies a DataTable onto a named sheet starting at a given cell, optionally with a header row and
 * with or without data-type conversion. Execute loads the workbook from FileName and resolves the
 * sheet. It then hands the sheet, StartingCell, AddHeaders, DataTable and ConsiderDataType to
 * ExcelHelper.WriteRange in one call. The workbook is written back to FileName.PathToBook only
 * when FileName.NeedSaveAfterWork is set.
 */
using System.Data;
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("Excel_WriteRange_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("Excel_WriteRange_Representation", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_WriteRange_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [PathIndex(new[] { 60, 20, 80 })]
    public class WriteRange : ExcelActivityWithListBase
    {
        /// <summary>
        /// Source data.
        /// </summary>
        [LocalizableScreenName("Excel_InDataTable_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_InDataTable_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]        
        public DataTable DataTable { get; set; }
        /// <summary>
        /// Starting cell.
        /// </summary>
        [LocalizableScreenName("Excel_StartingCell_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_StartingCell_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public VALVINOR.Core.CustomProperty.ExcelCellSelector StartingCell { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Cell;

        /// <summary>
        /// Write a header row to the range.
        /// </summary>
        [LocalizableScreenName("Excel_WriteHeaders_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_WriteHeaders_Description", typeof(ExcelCellProperties.Properties.Resources))]
        public bool AddHeaders { get; set; } = true;

        /// <summary>
        /// Use data type conversion or not.
        /// </summary>
        [LocalizableScreenName("ExcelWriteRange_ConsiderDataType_ScreenName", typeof(Resources))]
        [LocalizableDescription("ExcelWriteRange_ConsiderDataType_ScreenName", typeof(Resources))]
        public bool ConsiderDataType { get; set; } = false;

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            var npoiWorkbook = FileName.GetNpoiWorkbook(true);
            // The defaults are a header row (AddHeaders true) and no type conversion
            // (ConsiderDataType false). DataTable has no default, so it reaches the helper as null
            // unless set. The sheet is looked up inside the argument list, before WriteRange
            // starts.
            ExcelHelper.WriteRange(ExcelHelper.GetSheetByName(npoiWorkbook, SheetName, true), StartingCell, AddHeaders, DataTable, ConsiderDataType);

            // The save follows the write so that the file receives every written row; without it,
            // the data stays only in the in-memory workbook.
            if (FileName.NeedSaveAfterWork)
            {
                // saving NPOI workbook
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }
    }
}
