using Activities.CommonExcel;

namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Helpers;
    using Properties;
    using PropertyException = VALVINOR.PropertyException;
    using Word = Properties.Resources;

    [LocalizableScreenName(nameof(Word.DistinctTable_ScreenName), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(Word.DistinctTable_Representation), typeof(Word))]
    [LocalizableDescription(nameof(Word.DistinctTable_Description), typeof(Properties.Resources))]
    [Image(typeof(DistinctTable), "Activities.Office.InteropExcel.Icons.distinct_table.svg")]
    [PathIndex(60, 30, 90)]
    public class DistinctTable : ExcelWithList
    {
        [LocalizableScreenName(nameof(Word.DistinctTable_Column_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Word.DistinctTable_Column_Description), typeof(Properties.Resources))]
        [IsRequired]
        public string Column { get; set; }

        public override void Execute(int? optionID)
        {
            // Column is checked before the workbook so an empty setting is reported even when no
            // workbook is bound.
            PropertyException.ThrowIfNull(Column, nameof(Column));
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));

            ExcelHelper.DistinctRowsByColumn(
                ExcelVariable.GetInteropWorkbook(),
                NameList,
                Column
            );
        }
    }
}
