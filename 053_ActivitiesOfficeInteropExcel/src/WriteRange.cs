/*
 * Workflow activity that writes the contents of a DataTable into a sheet of the workbook held in
 * the inherited ExcelVariable, starting at a given cell. Execute checks the variable, the start
 * cell and the table. It then passes them, with the header flag and the inherited sheet selection
 * NameList, to ExcelHelper.WriteRange, which does the writing.
 */
using System;
using System.Data;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using ExcelCellProperties;
using VALVINOR;
using VALVINOR.Core;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Abstracts;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Core.Entities;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteRange_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Office.InteropExcel.Properties.Resources.WriteRange_Representation), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteRange_Description), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizablePath(nameof(Activities.Office.InteropExcel.Properties.Resources.InteropExcelRangesActivity_Path), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [Image(typeof(WriteRange), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 30)]
    public class WriteRange : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_StartingCell_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_StartingCell_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public ExcelCellSelector StartCell { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Cell;

        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_InDataTable_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_InDataTable_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public DataTable DataTable { get; set; }

        /// <summary>
        /// Passed to the helper to choose whether headers are written as well. It defaults to true,
        /// so headers are included unless the user turns this off.
        /// </summary>
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteHeaders_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteHeaders_Description), typeof(ExcelCellProperties.Properties.Resources))]
        public bool AddHeaders { get; set; } = true;

        /// <summary>
        /// All three guards run before the workbook is fetched, and the start cell is upper-cased
        /// on the way in, so "a1" is handed over as "A1". A DataTable with no rows is not rejected
        /// here and goes to the helper as is.
        /// </summary>
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(StartCell, nameof(StartCell));
            PropertyException.ThrowIfNull(DataTable, nameof(DataTable));
            ExcelHelper.WriteRange(ExcelVariable.GetInteropWorkbook(), DataTable, AddHeaders, ((string)StartCell).ToUpper(), NameList);
        }
    }
}
