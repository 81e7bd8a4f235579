/*
 * Reads the names of the worksheets in ExcelVariable's workbook and stores them in the out
 * property Result. Execute checks that ExcelVariable is set and then fills Result from
 * ExcelHelper.GetSheetsInWorbook. The option ID is ignored.
 */
namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using CommonExcel;
    using Properties;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Helpers;
    using PropertyException = VALVINOR.PropertyException;
    using System.Collections.Generic;
    using ExcelCellProperties;
    using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_GetSheetsNames_ScreenName), typeof(ExcelCellPropRes))]
    [LocalizableDescription(nameof(ExcelCellPropRes.Excel_GetSheetsNames_Description), typeof(ExcelCellPropRes))]
    [LocalizableRepresentation(nameof(ExcelCellPropRes.Excel_GetSheetsNames_Representation), typeof(ExcelCellPropRes))]
    [LocalizablePath(nameof(ActivityRes.InteropExcelSheetActivity_Path), typeof(Properties.Resources))]
    [Image(typeof(GetNameSheets), "Activities.Office.InteropExcel.Icons.get_name_sheets.svg")]
    [PathIndex(60, 30, 20, 10)]
    public class GetNameSheets : AbstractExcel
    {
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_GetSheetsNames_ListResult_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_GetSheetsNames_ListResult_Description), typeof(ExcelCellPropRes))]
        [IsOut]
        public List<string> Result { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            // Each run replaces Result with a new list from the helper and does not add to the
            // previous one.
            Result = ExcelHelper.GetSheetsInWorbook(ExcelVariable.GetInteropWorkbook());
        }
    }
}
