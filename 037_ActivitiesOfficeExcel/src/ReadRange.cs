/*
 * Activity that reads a rectangular range from a sheet into a DataTable. All shaping settings go
 * unchanged to a single helper call: whether the first row holds headers, whether empty leading
 * rows and columns are skipped, and whether values come back typed instead of as strings. The
 * workbook is only read.
 */
using System;
using System.Data;
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using NPOIExcel = NPOI.SS.UserModel;
using ActivityResources = Activities.Office.Excel.Properties.Resources;
using ExcelCellProperties.Properties;

namespace Activities.Office.Excel
{
    [LocalizableScreenName(nameof(Resources.Excel_ReadRange_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(ActivityResources.ExcelNPOI_ReadRange_Representation), typeof(ActivityResources))]
    [LocalizableDescription(nameof(Resources.Excel_ReadRange_Description), typeof(Resources))]
    [PathIndex(new int[] { 60, 20, 40 })]
    public class ReadRange : ExcelActivityWithListBase
    {
        [LocalizableScreenName(nameof(Resources.Excel_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_Range_Description), typeof(Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range{ get; set; } = Resources.Excel_Sample_Range;

        // Defaults to true, so the first row of the range is treated as headers unless it is
        // turned off.
        [LocalizableScreenName(nameof(Resources.Excel_ReadHeaders_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_ReadHeaders_Description), typeof(Resources))]
        public bool WithHeaders { get; set; }=true;

        // Defaults to true and is passed straight through to the helper.
        [LocalizableScreenName(nameof(ActivityResources.ExcelReadRange_IgnoreEmptyRowsColumsAtStart_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.ExcelReadRange_IgnoreEmptyRowsColumsAtStart_Description), typeof(ActivityResources))]
        public bool IgnoreEmptyRowsColumsAtStart {get;set;}=true;

        // Defaults to false, so values are read untyped unless this is enabled.
        [LocalizableScreenName(nameof(ActivityResources.ExcelReadRange_GetTypedValues_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.ExcelReadRange_GetTypedValues_Description), typeof(ActivityResources))]
        public bool GetTypedValues { get; set; } = false;

        [LocalizableScreenName(nameof(ActivityResources.ReadRange_DataTableResult_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.ReadRange_DataTableResult_Description), typeof(ActivityResources))]
        [IsOut(true, false)]
        public DataTable Result { get; set; }


        // Replaces Result on every run rather than adding rows to an earlier table.
        public override void Execute(int? optionID)
        {
            var workbook = FileName.GetNpoiWorkbook(false);
            var sheet = ExcelHelper.GetSheetByName(workbook, SheetName);
            Result = ExcelHelper.GetRangeAsDataTable(sheet, Range, WithHeaders, IgnoreEmptyRowsColumsAtStart, GetTypedValues);
        }
    }
}
