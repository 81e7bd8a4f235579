/*
 * Workflow activity that gives a name to a cell range through ExcelHelper.SetRangeName, with two
 * options that the designer selects by optionID. Range and the sheet selector carry the option 0
 * attribute, while RangeName has no option attribute. Execute passes all three, plus a boolean
 * that is true only for option 1. GetRepresentation maps the same option ids to localized display
 * text through the SetNameToRangeOptions enum.
 */
using System;
using VALVINOR.Core.Attributes;
using ExcelCellProperties;
using Microsoft.Office.Interop.Excel;
using VALVINOR;
using VALVINOR.Core;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Abstracts;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Core.Entities;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName(nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_ScreenName), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Description), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizableOptionList(typeof(Activities.Office.InteropExcel.Properties.Resources), nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Option0), nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Option1))]
    [LocalizableOptionsDescriptions(typeof(Activities.Office.InteropExcel.Properties.Resources), nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Option0_Description), nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Option1_Description))]
    [LocalizablePath(nameof(Activities.Office.InteropExcel.Properties.Resources.InteropExcelRangesActivity_Path), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [Image(typeof(SetNameToRange), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 60)]
    public class SetNameToRange : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_Range_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_Range_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [Options(0)]
        public ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        /// <summary>
        /// The sheet selector for this activity, marked for option 0 like Range. It is the value
        /// Execute passes to SetRangeName as the sheet argument, and it defaults to the sample
        /// sheet name resource.
        /// </summary>
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_SheetName_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_SheetName_Description), typeof(ExcelCellProperties.Properties.Resources))]
        [Options(0)]
        public ExcelSheetSelector NameList { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_SheetName;

        /// <summary>
        /// The name to assign. It has no IsRequired attribute and is not null-checked here, so an
        /// empty or null value reaches SetRangeName unchanged.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_RangeName_ScreenName), typeof(Activities.Office.InteropExcel.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_RangeName_Description), typeof(Activities.Office.InteropExcel.Properties.Resources))]
        public string RangeName { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            // The last argument is true only when optionID is 1: null gives false, 0 gives false,
            // and 1 gives true. Range and NameList are passed under option 1 as well, even though
            // their attributes mark them for option 0 only, so they carry whatever values they
            // hold.
            ExcelHelper.SetRangeName(ExcelVariable.GetInteropWorkbook(), Range, NameList, RangeName,
                optionID.HasValue && optionID == 1);
        }

        public override string GetRepresentation(int? optionID)
        {
            // With no option id the result is an empty string, and an id matching neither enum
            // member also yields an empty string rather than an exception.
            if (optionID.HasValue)
                return optionID switch
                {
                    (int)SetNameToRangeOptions.All => Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Representation_Option0,
                    (int)SetNameToRangeOptions.Workbook => Activities.Office.InteropExcel.Properties.Resources.SetNameToRange_Representation_Option1,
                    _ => string.Empty,
                };
            return string.Empty;
        }

    }
}
