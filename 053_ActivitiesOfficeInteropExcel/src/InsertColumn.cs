/*
 * Inserts CountColumns columns into the sheet named by NameList, and the option ID picks how the
 * position is given. Option 0 uses a column number, option 1 a column name made of letters, and
 * option 2 a value that goes to ExcelHelper.InsertColumnByValue. Each position property has an
 * Options(n) attribute, so only the property for the chosen option is shown, and Execute checks
 * only that property. A null option or an ID outside 0 to 2 throws ArgumentOutOfRangeException.
 * GetRepresentation maps the same three IDs to their text.
 */
using ExcelCellProperties;
using System.Text.RegularExpressions;

namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Helpers;
    using Properties;
    using System;
    using PropertyException = VALVINOR.PropertyException;
    using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ActivityRes.InsertColumn_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(ActivityRes.InsertColumn_Description), typeof(Properties.Resources))]
    [LocalizableOptionList(typeof(Properties.Resources), new[]
    {
        nameof(ActivityRes.InsertColumn_Option0),
        nameof(ActivityRes.InsertColumn_Option1),
        nameof(ActivityRes.InsertColumn_Option2)
    })]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), new[]
    {
        nameof(ActivityRes.InsertColumn_Option0_Description),
        nameof(ActivityRes.InsertColumn_Option1_Description),
        nameof(ActivityRes.InsertColumn_Option2_Description)
    })]
    [LocalizablePath(nameof(ActivityRes.InteropExcelRowsColumnsActivity_Path), typeof(Properties.Resources))]
    [Image(typeof(InsertColumn), "Activities.Office.InteropExcel.Icons.insert_column.svg")]
    [PathIndex(60, 30, 70, 20)]
    public class InsertColumn : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_ColNumber_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ColNumber_ScreenName), typeof(ExcelCellPropRes))]
        [Options(0)]
        [IsRequired]
        public int NumberColumn { get; set; } = 1;

        [LocalizableScreenName(nameof(ActivityRes.Excel_ColumnName_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.Excel_ColumnName_Description), typeof(Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public string ColumnName { get; set; }

        [LocalizableScreenName(nameof(ActivityRes.Excel_ColumnValue_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.Excel_ColumnValue_Description), typeof(Properties.Resources))]
        [Options(2)]
        [IsRequired]
        public string ColumnValue { get; set; }

        [LocalizableScreenName(nameof(ActivityRes.Excel_CountColumn_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.InsertColumn_CountColumns_Description), typeof(Properties.Resources))]
        public int CountColumns { get; set; } = 1;

        // The pattern is not anchored, so IsMatch succeeds whenever at least one Latin letter
        // appears: "AB" and "A1" pass, while "12" fails.
        private static readonly Regex _latinLetterRegex = new Regex("[a-zA-Z]",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));

            // The workbook is fetched before the option is examined, so an invalid option reaches
            // the workbook first and throws afterwards.
            var excelObject = ExcelVariable.GetInteropWorkbook();

            if (optionID.HasValue && optionID.Value == 0)
            {
                PropertyException.ThrowIfNull(NumberColumn, nameof(NumberColumn));
                ExcelHelper.InsertColumn(excelObject, NameList, NumberColumn, CountColumns);
            }
            else if (optionID.HasValue && optionID.Value == 1)
            {
                PropertyException.ThrowIfNull(ColumnName, nameof(ColumnName));

                // Under option 1, a name with no Latin letter at all is rejected before Excel is
                // called.
                if (!_latinLetterRegex.IsMatch(ColumnName))
                {
                    throw new ArgumentException(nameof(ColumnName), ColumnName);
                }

                ExcelHelper.InsertColumn(excelObject, NameList, ColumnName, CountColumns);
            }
            else if (optionID.HasValue && optionID.Value == 2)
            {
                PropertyException.ThrowIfNull(ColumnValue, nameof(ColumnValue));

                // Option 2 forwards ColumnValue as it is; the helper decides where the columns go
                // from that value.
                ExcelHelper.InsertColumnByValue(excelObject, NameList, ColumnValue, CountColumns);
            }
            else
            {
                // Passing null as the message leaves the default text of
                // ArgumentOutOfRangeException in place, together with the bad option value.
                throw new ArgumentOutOfRangeException(nameof(optionID), optionID, null);
            }
        }

        // Option 0 uses the plain representation text, options 1 and 2 have their own texts, and
        // anything else returns an empty string.
        public override string GetRepresentation(int? optionID)
        {
            if (optionID.HasValue)
            {
                switch (optionID.Value)
                {
                    case 0:
                        return ActivityRes.InsertColumn_Representation;
                    case 1:
                        return ActivityRes.InsertColumn_Representation_Option1;
                    case 2:
                        return ActivityRes.InsertColumn_Representation_Option2;
                }
            }

            return string.Empty;
        }
    }
}
