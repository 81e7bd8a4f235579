/*
 * Deletes one or more columns from a sheet of the connected workbook, finding the first column by
 * number, by letter name or by a cell value, as chosen by the option. Each mode reads its own
 * property, tagged with Options for that mode, while CountColumn is shared by all three. Execute
 * throws for any other option, whereas GetRepresentation returns an empty string for it.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Enums;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;
using System;
using System.Text.RegularExpressions;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(DeleteColumn), "Activities.Office.InteropExcel.Icons.delete_column.svg")]
    [LocalizableScreenName("DeleteColumn_ScreenName", typeof(Resources))]
    [LocalizableDescription("DeleteColumn_Description", typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), "InsertColumn_Option0", "InsertColumn_Option1", "InsertColumn_Option2")]
    [LocalizableOptionsDescriptions(typeof(Resources), "DeleteColumn_Option0_Description", "DeleteColumn_Option1_Description", "DeleteColumn_Option2_Description")]
    [LocalizablePath("InteropExcelRowsColumnsActivity_Path", typeof(Resources))]
    [PathIndex(60, 30, 70, 40)]
    public class DeleteColumn : ExcelWithList
    {
        /// <summary>
        /// Shared compiled pattern that matches when the text holds at least one Latin letter
        /// anywhere. So "AB" and "A1" pass, while "12" fails.
        /// </summary>
        private static readonly Regex _latinLetterRegex = new(@"[a-zA-Z]", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        #region Properties

        [LocalizableScreenName("Excel_ColNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_ColNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [Options((int)ModeDeleteColumn.Number)]
        [IsRequired]
        public int NumberColumn { get; set; } = 1;

        [LocalizableScreenName("Excel_ColumnName_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_ColumnName_Description", typeof(Resources))]
        [Options((int)ModeDeleteColumn.Letter)]
        [IsRequired]
        public string ColumnName { get; set; }

        [LocalizableScreenName("Excel_ColumnValue_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_ColumnValue_Description", typeof(Resources))]
        [Options((int)ModeDeleteColumn.Value)]
        [IsRequired]
        public string ColumnValue { get; set; }

        /// <summary>
        /// Not required and defaults to 1. It is sent unchanged to whichever helper the chosen mode
        /// calls.
        /// </summary>
        [LocalizableScreenName("Excel_CountColumn_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_CountColumn_Description", typeof(Resources))]
        public int CountColumn { get; set; } = 1;

        #endregion

        #region Methods

        public override void Execute(int? optionID)
        {
            CodeContracts.Requires(ExcelVariable != null);

            var wkbook = ExcelVariable.GetInteropWorkbook();
            // Each branch validates only the property of its own mode, so values left in the other
            // modes' properties are ignored.
            if (optionID is (int)ModeDeleteColumn.Number)
            {
                CodeContracts.Requires(NumberColumn != null);
                ExcelHelper.DeleteColumn(wkbook, NameList, NumberColumn, CountColumn);
            }
            else if (optionID is (int)ModeDeleteColumn.Letter)
            {
                CodeContracts.Requires(ColumnName != null);
                // Only the presence of a letter is checked here. Resolving the exact column is
                // left to the string overload of ExcelHelper.DeleteColumn.
                if (!_latinLetterRegex.IsMatch(ColumnName))
                {
                    throw new ArgumentException(nameof(ColumnName), ColumnName);
                }

                ExcelHelper.DeleteColumn(wkbook, NameList, ColumnName, CountColumn);
            }
            else if (optionID is (int)ModeDeleteColumn.Value)
            {
                CodeContracts.Requires(ColumnValue != null);

                // Value mode calls a separate helper, DeleteColumnByValue, with the same sheet and
                // count.
                ExcelHelper.DeleteColumnByValue(wkbook, NameList, ColumnValue, CountColumn);
            }
            else
            {
                // Null or unknown options throw here instead of doing nothing.
                throw new ArgumentOutOfRangeException(nameof(optionID), optionID, null);
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // Covers the same three modes as Execute, and shows no text for null.
            return optionID switch
            {
                (int)ModeDeleteColumn.Number => Resources.DeleteColumn_Representation,
                (int)ModeDeleteColumn.Letter => Resources.DeleteColumn_Representation_Option1,
                (int)ModeDeleteColumn.Value => Resources.DeleteColumn_Representation_Option2,
                _ => string.Empty,
            };
        }

        #endregion
    }
}
