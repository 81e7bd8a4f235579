/*
 * Fills cells of a named sheet with a background color parsed from an HTML-style color string,
 * either across a range (option 0) or in one cell given by row and column numbers (option 1). The
 * optionID passed to Execute picks which properties apply, matching the Options attributes on
 * Range versus RowNumber and ColNumber. GetRepresentation returns the display text for the same
 * two options. After coloring, .xls workbooks get their cell styles optimized, and the workbook is
 * saved only when FileName asks for it.
 */
using System.Drawing;
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("ExcelSetColor_ScreenName", typeof(Resources))]
    [LocalizableDescription("ExcelSetColor_Description", typeof(Resources))]
    [LocalizableOptionsDescriptions(typeof(Resources), new[] { "ExcelSetColor_Option0_Description", "ExcelSetColor_Option1_Description" })]
    [LocalizableOptionList(typeof(Resources), new[] { "ExcelSetColor_Option0", "ExcelSetColor_Option1" })]
    [PathIndex(new[] { 60, 20, 130 })]
    public class SetColor : ExcelActivityWithListBase
    {
        /// <summary>
        /// Color.
        /// </summary>
        [LocalizableScreenName("ExcelSetColor_Color_ScreenName", typeof(Resources))]
        [LocalizableDescription("ExcelSetColor_Color_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Color { get; set; } = "red";

        /// <summary>
        /// Specified cell range.
        /// </summary>
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        [Options(0)]
        public VALVINOR.Core.CustomProperty.ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        /// <summary>
        /// Specified row number.
        /// </summary>
        [LocalizableScreenName("Excel_RowNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_RowNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int RowNumber { get; set; } = 1;

        /// <summary>
        /// Specified column number.
        /// </summary>
        [LocalizableScreenName("Excel_ColNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_ColNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int ColNumber { get; set; } = 1;

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            NPOI.SS.UserModel.IWorkbook npoiWorkbook = FileName.GetNpoiWorkbook(true);
            NPOI.SS.UserModel.ISheet npoiSheet = ExcelHelper.GetSheetByName(npoiWorkbook, SheetName, true);
            // ColorTranslator.FromHtml accepts color names and hex codes, so the default "red" and
            // "#FF0000" both give pure red (255, 0, 0). An unparseable string throws inside the
            // chosen case, before any cell changes. An optionID other than 0 or 1, including null,
            // matches no case: nothing is colored, but the optimize and save steps still run.
            switch (optionID)
            {
                case 0:
                    ExcelHelper.SetBackgroundColorToRange(npoiSheet, Range, ColorTranslator.FromHtml(Color));
                    break;
                case 1:
                    ExcelHelper.SetBackgroundColorToCell(npoiSheet, ColorTranslator.FromHtml(Color), RowNumber, ColNumber);
                    break;
            }

            // skipping HSSF file, as it doesn't requires that refreshing
            if (npoiWorkbook is NPOI.HSSF.UserModel.HSSFWorkbook hssfWorkbook)
            {
                // Reached only for HSSF (.xls) workbooks; .xlsx workbooks go straight to the save
                // check.
                ExcelHelper.HssfOptimizeCellStyle(hssfWorkbook);
            }

            if (FileName.NeedSaveAfterWork)
            {
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }

        /// <inheritdoc />
        public override string GetRepresentation(int? optionID)
        {
            // Options outside 0 and 1, including null, get an empty representation.
            return optionID switch
            {
                0 => Resources.ExcelSetColor_Option0_Representation,
                1 => Resources.ExcelSetColor_Option1_Representation,
                _ => string.Empty,
            };
        }
    }
}
