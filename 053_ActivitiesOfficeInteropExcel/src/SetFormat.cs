/*
 * Workflow activity that applies a set of cell formatting properties to one range of the workbook
 * held in the inherited ExcelVariable, on the sheet chosen through the inherited NameList. Execute
 * checks the workbook variable and Range, then passes the workbook, sheet selection, range and
 * properties to ExcelHelper.SetRangeStyle in a single call, so all formatting work happens there.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using ExcelCellProperties;
using System;
using static Activities.Office.InteropExcel.Helpers.ExcelHelper;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Entities;
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_SetFormat_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_SetFormat_Description), typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Office.InteropExcel.Properties.Resources.Excel_SetFormat_Representation), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [Image(typeof(SetFormat), "Activities.Office.InteropExcel.Icons.set_format.svg")]
    [PathIndex(60, 30, 40)]
    public class SetFormat : ExcelWithList
    {
        /// <summary>
        /// The formatting to apply. Unlike Range, it has no IsRequired attribute and is not
        /// null-checked in Execute, so whatever value it holds, null included, goes straight to
        /// SetRangeStyle.
        /// </summary>
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_CellProperties_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_SetCellProperties_Description), typeof(ExcelCellProperties.Properties.Resources))]
        public CellProperties CellProperties { get; set; }

        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_Range_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_Range_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        /// <summary>
        /// Both guards run before the workbook is fetched, so a missing variable or range fails
        /// before any call into Excel.
        /// </summary>
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(Range, nameof(Range));
            ExcelHelper.SetRangeStyle(ExcelVariable.GetInteropWorkbook(), NameList, Range, CellProperties);
        }
    }
}
