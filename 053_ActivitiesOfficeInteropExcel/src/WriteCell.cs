/*
 * Workflow activity that writes one value into one cell of the workbook held in the inherited
 * ExcelVariable, on the sheet given by the inherited NameList. Execute validates the variable and
 * the cell, normalizes the cell address, and delegates the write to ExcelHelper.WriteCell.
 */
using System;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using ExcelCellProperties;
using Microsoft.Office.Interop.Excel;
using static Activities.Office.InteropExcel.Helpers.ExcelHelper;
using VALVINOR;
using VALVINOR.Core;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Abstracts;
using VALVINOR.Core.Entities;
using VALVINOR.Core.CustomProperty;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteCell_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteCell_Description), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Office.InteropExcel.Properties.Resources.WriteCelL_Representation), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [Image(typeof(WriteCell), "Activities.Office.InteropExcel.Icons.write_cell.svg")]
    [PathIndex(60, 30, 60)]
    public class WriteCell : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_Cell_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_Cell_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public ExcelCellSelector Cell { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Cell;

        /// <summary>
        /// The value to write. It is neither required nor null-checked, so null or an empty string
        /// goes to ExcelHelper.WriteCell unchanged.
        /// </summary>
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteValue_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteValue_Description), typeof(ExcelCellProperties.Properties.Resources))]
        public string Data { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(Cell, nameof(Cell));
            // The selector is converted to its string form and upper-cased before the call, so an
            // address typed as "b3" reaches the helper as "B3".
            ExcelHelper.WriteCell(ExcelVariable.GetInteropWorkbook(), Data, ((string)Cell).ToUpper(), NameList);
        }
    }
}
