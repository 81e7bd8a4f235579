/*
 * Inserts rows into the sheet named by NameList by calling ExcelHelper.AddEmptyRow with the
 * interop workbook, the position NumberRow and the count CountRow. The class is marked Deprecated.
 */
namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using Helpers;
    using Properties;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ActivityRes.InsertRows_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(ActivityRes.InsertRows_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(ActivityRes.InsertRows_Representation), typeof(ActivityRes))]
    [LocalizablePath(nameof(ActivityRes.InteropExcelRowsColumnsActivity_Path), typeof(Properties.Resources))]
    [PathIndex(60, 30, 70, 10)]
    [Deprecated(true)]
    public class InsertRows : ExcelWithList
    {
        [LocalizableScreenName(nameof(ActivityRes.InsertRows_NumberRow_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.InsertRows_NumberRow_Description), typeof(Properties.Resources))]
        [IsRequired]
        public int NumberRow { get; set; } = 1;

        [LocalizableScreenName(nameof(ActivityRes.InsertRows_CountRow_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.InsertRows_CountRow_Description), typeof(Properties.Resources))]
        public int CountRow { get; set; } = 1;

        /// <summary>
        /// optionID is ignored, and no property is checked before the helper call.
        /// </summary>
        public override void Execute(int? optionID)
        {
            ExcelHelper.AddEmptyRow(ExcelVariable.GetInteropWorkbook(), NameList, NumberRow, CountRow);
        }
    }
}
