/*
 * Activity that reads a cell's comment and returns its author and text as two outputs. Option 0
 * finds the cell by an A1-style name, and every other option finds it by row and column numbers.
 * In both cases the helper fills two out variables, which are then copied into the output
 * properties. The workbook is only read and never saved.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Core.Interfaces;
using NPOIExcel = NPOI.SS.UserModel;
using ActivityResources = Activities.Office.Excel.Properties.Resources;
using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace Activities.Office.Excel
{
    [LocalizableScreenName(nameof(ActivityResources.ExcelReadComment_ScreenName), typeof(ActivityResources))]
    [LocalizableDescription(nameof(ActivityResources.ExcelReadComment_Description), typeof(ActivityResources))]
    [LocalizableOptionList(typeof(ActivityResources), new[] { nameof(ActivityResources.ExcelReadComment_Option0), nameof(ActivityResources.ExcelReadComment_Option1) })]
    [LocalizableOptionsDescriptions(typeof(ActivityResources), new[] { nameof(ActivityResources.ExcelReadComment_Option0_Description), nameof(ActivityResources.ExcelReadComment_Option1_Description) })]
    [PathIndex(new int[] { 60, 20, 60 })]
    public class ReadComment : ExcelActivityWithListBase
    {
        // Used only under option 0; it defaults to the shared sample cell text.
        [LocalizableScreenName(nameof(ActivityResources.Excel_Address_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.Excel_Address_Description), typeof(ActivityResources))]
        [IsRequired(true)]
        [Options(new int[] { 0 })]
        public ExcelCellSelector Address { get; set; } = ExcelCellPropRes.Excel_Sample_Cell;

        [LocalizableScreenName(nameof(ActivityResources.ExcelReadComment_Author_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.ExcelReadComment_Author_Description), typeof(ActivityResources))]
        [IsOut(true, false)]
        public string Author { get; set; }

        [LocalizableScreenName(nameof(ActivityResources.ExcelReadComment_CommentText_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ActivityResources.ExcelReadComment_CommentText_Description), typeof(ActivityResources))]
        [IsOut(true, false)]
        public string CommentText { get; set; }

        // Both numbers default to 1 and are passed to the helper as they are; they are used only
        // when the option is not 0.
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_RowNumber_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_RowNumber_Description), typeof(ExcelCellPropRes))]
        [IsRequired(true)]
        [Options(new int[] { 1 })]
        public int RowNumber { get; set; } = 1;

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_ColNumber_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ColNumber_Description), typeof(ExcelCellPropRes))]
        [IsRequired(true)]
        [Options(new int[] { 1 })]
        public int ColNumber { get; set; } = 1;


        // The sheet is looked up by SheetName before either branch, so a bad sheet name fails
        // whatever the option.
        public override void Execute(int? optionID)
        {
            var workbook = FileName.GetNpoiWorkbook(false);
            var sheet = ExcelHelper.GetSheetByName(workbook, SheetName);

            // Locals are needed because properties cannot be passed as out arguments; they are
            // copied to Author and CommentText only after the helper returns.
            string author, val;
            if (optionID == 0)
            {
                ExcelHelper.GetCellComment(sheet, Address, out author, out val);
            }
            else // with ints
            {
                ExcelHelper.GetCellComment(sheet, RowNumber, ColNumber, out author, out val);
            }

            Author = author;
            CommentText = val;
        }

        // Null and any option other than 0 or 1 give an empty representation.
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0: return ActivityResources.ExcelReadComment_Option0_Representation;
                case 1: return ActivityResources.ExcelReadComment_Option1_Representation;
                default: return string.Empty;
            }
        }
    }
}
