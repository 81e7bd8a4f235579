namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using Helpers;
    using Properties;
    using Word = Properties.Resources;

    [LocalizableScreenName(nameof(Word.InsertRows_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(Word.InsertRows_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(Word.InsertRows_Representation), typeof(Word))]
    [LocalizablePath(nameof(Word.InteropExcelRowsColumnsActivity_Path), typeof(Properties.Resources))]
    [PathIndex(60, 30, 70, 10)]
    [Deprecated(true)]
    public class InsertRows : ExcelWithList
    {
        [LocalizableScreenName(nameof(Word.InsertRows_NumberRow_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Word.InsertRows_NumberRow_Description), typeof(Properties.Resources))]
        [IsRequired]
        public int NumberRow { get; set; } = 1;

        [LocalizableScreenName(nameof(Word.InsertRows_CountRow_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Word.InsertRows_CountRow_Description), typeof(Properties.Resources))]
        public int CountRow { get; set; } = 1;

        public override void Execute(int? optionID)
        {
            // Both counts are passed as entered; defaults of 1 insert a single row at row 1.
            ExcelHelper.AddEmptyRow(ExcelVariable.GetInteropWorkbook(), NameList, NumberRow, CountRow);
        }
    }
}
