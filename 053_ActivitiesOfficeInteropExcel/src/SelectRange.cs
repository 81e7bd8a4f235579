/*
 * Selects a cell range in the Excel workbook held by ExcelVariable, on the sheet chosen by
 * NameList, by passing both to ExcelHelper.SelectRange through interop.
 */
using System;
using ActivityRes = Activities.Office.InteropExcel.Properties.Resources;
using ExcelCellProperties.Properties;
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName("SelectRange_ScreenName", typeof(ActivityRes))]
    [LocalizableDescription("SelectRange_Description", typeof(ActivityRes))]
    [LocalizableRepresentation("SelectRange_Representation", typeof(ActivityRes))]
    [LocalizablePath("InteropExcelRangesActivity_Path", typeof(ActivityRes))]
    [Image(typeof(SelectRange), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 10)]
    public class SelectRange: Abstracts.ExcelWithList
    {
        #region Properties
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = Resources.Excel_Sample_Range;

        #endregion


        #region Methods
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(Range, nameof(Range));


            // The helper gets the workbook object itself, unlike the sheet activities that pass
            // its Application. It also gets the Range selector unchanged, without the upper-casing
            // ReadRangeNew applies.
            ExcelHelper.SelectRange(ExcelVariable.GetInteropWorkbook(), Range, NameList);
        }
        #endregion
    }
}
