/*
 * Attaches an authored comment to a single cell of a named sheet, locating the cell either by an
 * address such as A7 (option 0) or by row and column numbers (any other option). Execute loads the
 * workbook from FileName, resolves the sheet, and hands Author and CommentText to one of two
 * ExcelHelper.SetCellComment overloads. It writes the workbook back only when
 * FileName.NeedSaveAfterWork is set. GetRepresentation supplies the display text for the same two
 * options.
 */
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty.Extended;

namespace Activities.Office.Excel
{
    [LocalizableScreenName("ExcelSetComment_ScreenName", typeof(Resources))]
    [LocalizableDescription("ExcelSetComment_Description", typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), new[] { "ExcelSetComment_Option0", "ExcelSetComment_Option1" })]
    [LocalizableOptionsDescriptions(typeof(Resources), new[] { "ExcelSetComment_Option0_Description", "ExcelSetComment_Option1_Description" })]
    [PathIndex(new[] { 60, 20, 140 })]
    public class SetComment : ExcelActivityWithListBase
    {
        /// <summary>
        /// A comment author.
        /// </summary>
        [LocalizableScreenName("ExcelSetComment_Author_ScreenName", typeof(Resources))]
        [LocalizableDescription("ExcelSetComment_Author_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Author { get; set; }

        /// <summary>
        /// A comment text.
        /// </summary>
        [LocalizableScreenName("ExcelSetComment_CommentText_ScreenName", typeof(Resources))]
        [LocalizableDescription("ExcelSetComment_CommentText_Description", typeof(Resources))]
        [IsRequired(true)]
        public string CommentText { get; set; }

        /// <summary>
        /// Represent a cell address (example 'A7').
        /// </summary>
        [LocalizableScreenName("Excel_Address_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_Address_Description", typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
        public VALVINOR.Core.CustomProperty.ExcelCellSelector Address { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Cell;

        /// <summary>
        /// A specific cell row number.
        /// </summary>
        [LocalizableScreenName("Excel_RowNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_RowNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int RowNumber { get; set; } = 1;

        /// <summary>
        /// A specific cell column number.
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

            // Only option 0 uses Address. Every other value, including 1 and null, falls to the
            // row/column overload, so RowNumber and ColNumber (both default 1) are used whenever
            // the option is not 0. Author and CommentText have no defaults and reach the helper as
            // null when never set.
            switch (optionID)
            {
                case 0:
                    ExcelHelper.SetCellComment(npoiSheet, Address, Author, CommentText);
                    break;
                default:
                    ExcelHelper.SetCellComment(npoiSheet, RowNumber, ColNumber, Author, CommentText);
                    break;
            }

            // No HSSF style optimization runs here, so the save comes directly after the comment
            // is set; without the save, the comment exists only in the in-memory workbook.
            if (FileName.NeedSaveAfterWork)
            {
                // saving NPOI workbook
                ExcelHelper.WriteWorkbookToFile(npoiWorkbook, FileName.PathToBook);
            }
        }

        /// <inheritdoc />
        public override string GetRepresentation(int? optionID)
        {
            // This mapping is narrower than Execute's. Options 0 and 1 have their own text, while
            // any other value, including null, gives an empty string, even though Execute still
            // writes the comment by row and column for it.
            return optionID switch
            {
                0 => Resources.ExcelSetComment_Option0_Representation,
                1 => Resources.ExcelSetComment_Option1_Representation,
                _ => string.Empty,
            };
        }
    }
}
