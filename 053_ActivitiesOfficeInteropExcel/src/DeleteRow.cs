/*
 * Deletes rows from the sheet named by NameList, which comes from the ExcelWithList base, by
 * passing the interop workbook, the start row NumberRow and the count CountRow to
 * ExcelHelper.DeleteRow. The class is marked Deprecated.
 */
using ExcelCellProperties;

namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using CommonExcel;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Helpers;
    using Properties;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ActivityRes.DeleteRow_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(ActivityRes.DeleteRow_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(ActivityRes.DeleteRow_Representation), typeof(ActivityRes))]
    [LocalizablePath(nameof(ActivityRes.InteropExcelRowsColumnsActivity_Path), typeof(Properties.Resources))]
    [PathIndex(60, 30, 70, 30)]
    [Deprecated(true)]
    public class DeleteRow : ExcelWithList
    {
        [LocalizableScreenName(nameof(ActivityRes.DeleteRow_NumberRow_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.DeleteRow_NumberRow_Description), typeof(Properties.Resources))]
        [IsRequired]
        public int NumberRow { get; set; } = 1;

        [LocalizableScreenName(nameof(ActivityRes.DeleteRow_CountRow_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.DeleteRow_CountRow_Description), typeof(Properties.Resources))]
        public int CountRow { get; set; } = 1;

        /// <summary>
        /// optionID is ignored; the same single call runs for any option or for null.
        /// </summary>
        public override void Execute(int? optionID)
        {
            ExcelHelper.DeleteRow(ExcelVariable.GetInteropWorkbook(), NameList, NumberRow, CountRow);
        }
    }
}
