/*
 * Reads one cell from the sheet named by NameList and stores the helper's string result in the out
 * property CellValue. Execute requires ExcelVariable and Cell to be set. It converts Cell to a
 * string, upper-cases it and passes it to ExcelHelper.ReadCell together with the interop workbook,
 * the sheet name and the Formula flag. So "b2" is sent as "B2".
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
    using PropertyException = VALVINOR.PropertyException;
    using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_ReadCell_ScreenName), typeof(ExcelCellPropRes))]
    [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ReadCell_Description), typeof(ExcelCellPropRes))]
    [LocalizableRepresentation(nameof(ActivityRes.ReadCell_Representation), typeof(ActivityRes))]
    [Image(typeof(ReadCell), "Activities.Office.InteropExcel.Icons.read_cell.svg")]
    [PathIndex(60, 30, 50)]
    public class ReadCell : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_IsFormula_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_IsFormula_Description), typeof(ExcelCellPropRes))]
        public bool Formula { get; set; }

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_Cell_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_Cell_Description), typeof(ExcelCellPropRes))]
        [IsRequired]
        public ExcelCellSelector Cell { get; set; } = ExcelCellPropRes.Excel_Sample_Cell;

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_CellValue_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_CellValue_ScreenName), typeof(ExcelCellPropRes))]
        [IsOut]
        public string CellValue { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(Cell, nameof(Cell));

            // The explicit cast to string relies on ExcelCellSelector's conversion, and ToUpper
            // makes lower-case input such as "c10" arrive as "C10".
            CellValue = ExcelHelper.ReadCell(
                ExcelVariable.GetInteropWorkbook(),
                ((string)Cell).ToUpper(),
                NameList,
                Formula
            );
        }
    }
}
