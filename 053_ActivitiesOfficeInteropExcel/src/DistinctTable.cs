/*
 * Sends a sheet, chosen through NameList, to ExcelHelper.DistinctRowsByColumn together with the
 * column given in Column. Execute first makes sure both Column and ExcelVariable are set. It then
 * passes the interop workbook so the helper can work on that sheet in place. The activity returns
 * no output value.
 */
using Activities.CommonExcel;

namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Helpers;
    using Properties;
    using PropertyException = VALVINOR.PropertyException;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ActivityRes.DistinctTable_ScreenName), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(ActivityRes.DistinctTable_Representation), typeof(ActivityRes))]
    [LocalizableDescription(nameof(ActivityRes.DistinctTable_Description), typeof(Properties.Resources))]
    [Image(typeof(DistinctTable), "Activities.Office.InteropExcel.Icons.distinct_table.svg")]
    [PathIndex(60, 30, 90)]
    public class DistinctTable : ExcelWithList
    {
        [LocalizableScreenName(nameof(ActivityRes.DistinctTable_Column_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.DistinctTable_Column_Description), typeof(Properties.Resources))]
        [IsRequired]
        public string Column { get; set; }

        public override void Execute(int? optionID)
        {
            // Column is checked before ExcelVariable, so when both are missing the error names
            // Column first.
            PropertyException.ThrowIfNull(Column, nameof(Column));
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));

            // optionID plays no part; every option leads to the same helper call.
            ExcelHelper.DistinctRowsByColumn(
                ExcelVariable.GetInteropWorkbook(),
                NameList,
                Column
            );
        }
    }
}
