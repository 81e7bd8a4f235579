/*
 * Reads a cell range from the sheet named by NameList into the out property DataTable through
 * ExcelHelper.OldReadRange. The helper receives the Excel Application, the upper-cased Range, the
 * AddHeaders flag and the sheet name. The class is marked NotForUser.
 */
using ExcelCellProperties;
using System.Data;

namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using CommonExcel;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Helpers;
    using Properties;
    using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;

    [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_ReadRange_ScreenName), typeof(ExcelCellPropRes))]
    [LocalizableRepresentation(nameof(ExcelCellPropRes.Excel_ReadRange_Representation), typeof(ExcelCellPropRes))]
    [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ReadRange_Description), typeof(ExcelCellPropRes))]
    [NotForUser(true)]
    public class ReadRange : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_DataTableResult_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_DataTableResult_Description), typeof(ExcelCellPropRes))]
        [IsOut]
        public DataTable DataTable { get; set; }

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_Range_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_Range_Description), typeof(ExcelCellPropRes))]
        [IsRequired]
        public string Range { get; set; } = "A1:B1";

        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_ReadHeaders_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_ReadHeaders_Description), typeof(ExcelCellPropRes))]
        public bool AddHeaders { get; set; } = true;

        public override void Execute(int? optionID)
        {
            // Upper-casing turns "a1:b3" into "A1:B3"; each run replaces DataTable with the
            // helper's result.
            DataTable = ExcelHelper.OldReadRange(
                ExcelVariable.GetInteropWorkbook().Application,
                Range.ToUpper(),
                AddHeaders,
                NameList
            );
        }
    }
}
