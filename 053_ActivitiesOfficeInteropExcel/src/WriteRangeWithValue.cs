/*
 * Workflow activity that writes one string value into a cell range of the workbook held in the
 * inherited ExcelVariable, on the sheet chosen through the inherited NameList. Execute checks the
 * variable, rejects an empty range or value with localized ArgumentExceptions, and hands the rest
 * to ExcelHelper.WriteRangeWithValue.
 */
using System;
using VALVINOR.Core.Attributes;
using ExcelCellProperties;
using Microsoft.Office.Interop.Excel;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.CustomProperty;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Abstracts;
using VALVINOR.Core.Entities;
using VALVINOR.Core.CustomProperty;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteRangeWithValue_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Office.InteropExcel.Properties.Resources.WriteRangeWithValue_Representation), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteRangeWithValue_Description), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizablePath(nameof(Activities.Office.InteropExcel.Properties.Resources.InteropExcelRangesActivity_Path), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [Image(typeof(WriteRangeWithValue), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 40)]
    public class WriteRangeWithValue : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_Range_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_Range_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteValue_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_WriteValue_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public string Value { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            // Range is tested through its string form, so a range whose address converts to null
            // or an empty string fails here with the range-empty message and never reaches the
            // helper.
            if (string.IsNullOrEmpty(Range))
            {
                throw new ArgumentException(Activities.Office.InteropExcel.Properties.Resources.Exception_RangeEmpty);
            }
            // An empty string is refused as well as null, unlike the unchecked Data in WriteCell.
            // A value made only of spaces still passes, because IsNullOrEmpty does not trim.
            if (string.IsNullOrEmpty(Value))
            {
                throw new ArgumentException(Activities.Office.InteropExcel.Properties.Resources.Exception_ValueEmpty);
            }
            // Range is passed as the selector itself and is not upper-cased, unlike the cell
            // addresses in WriteCell and WriteRange.
            ExcelHelper.WriteRangeWithValue(ExcelVariable.GetInteropWorkbook(), Range, Value, NameList);
        }
    }
}
