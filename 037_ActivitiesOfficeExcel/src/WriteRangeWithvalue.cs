/*
 * Passes one string value and a cell range to ExcelHelper.WriteRangeWithValue for a named sheet,
 * after checking that both are non-empty. Execute validates its input first, then loads the
 * workbook from FileName, resolves the sheet, writes, and saves only when
 * FileName.NeedSaveAfterWork is set.
 */
using System;
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("Excel_WriteRangeWithValue_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("Excel_WriteRangeWithValue_Representation", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_WriteRangeWithValue_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [PathIndex(new[] { 60, 20, 90 })]
    public class WriteRangeWithValue : ExcelActivityWithListBase
    {
        /// <summary>
        /// Range - the full range of cells, for example - A1:A8.
        /// </summary>
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public VALVINOR.Core.CustomProperty.ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        /// <summary>
        /// Cell value.
        /// </summary>
        [LocalizableScreenName("Excel_WriteValue_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_WriteValue_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public string Value { get; set; }

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            // Both checks run before the workbook is opened, so empty input throws
            // ArgumentException without reading or changing the file. Range is checked as a
            // string, and a blank range such as " " passes because IsNullOrEmpty does not trim.
            if (string.IsNullOrEmpty(Range))
            {
                throw new ArgumentException(Resources.Exception_RangeEmpty);
            }

            // Value "0" passes this check; only null or "" is rejected, with the
            // Exception_ValueEmpty message.
            if (string.IsNullOrEmpty(Value))
            {
                throw new ArgumentException(Resources.Exception_ValueEmpty);
            }

            var npoiWorkbook = FileName.GetNpoiWorkbook(true);
            ExcelHelper.WriteRangeWithValue(ExcelHelper.GetSheetByName(npoiWorkbook, SheetName, true), Range, Value);

            // Without the save, the written range stays only in the in-memory workbook.
            if (FileName.NeedSaveAfterWork)
            {
                // saving NPOI workbook
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }
    }
}
