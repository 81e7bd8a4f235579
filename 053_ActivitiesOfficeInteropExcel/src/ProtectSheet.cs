/*
 * Protects the sheet named by NameList with Password and the protection choices held in
 * ProtectionOptions, using ExcelHelper.ProtectSheet. Execute requires ExcelVariable and Password
 * to be set. It passes the Excel Application object rather than the workbook, so the helper finds
 * the sheet through the application. The option ID is not used.
 */
using ExcelCellProperties;

namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using VALVINOR.Core.CustomProperty;
    using Enums;
    using Helpers;
    using Properties;
    using PropertyException = VALVINOR.PropertyException;
    using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
    using ActivityRes = Properties.Resources;


    [LocalizableScreenName(nameof(ActivityRes.ProtectSheet_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(ActivityRes.ProtectSheet_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(ActivityRes.ProtectSheet_Representation), typeof(ActivityRes))]
    [LocalizablePath(nameof(ActivityRes.InteropExcelSheetActivity_Path), typeof(Properties.Resources))]
    [Image(typeof(ProtectSheet), "Activities.Office.InteropExcel.Icons.protect_sheet.svg")]
    [PathIndex(60, 30, 20, 70)]
    public class ProtectSheet : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_Password_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_Password_Description), typeof(ExcelCellPropRes))]
        [IsRequired]
        public string Password { get; set; }

        [LocalizableScreenName(nameof(ActivityRes.ProtectionOptions_pOpt_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.ProtectionOptions_pOpt__Description), typeof(Properties.Resources))]
        [IsMultipleEnumOptionsPicker]
        public SheetProtectionOptionsEnum ProtectionOptions { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            // The Password check comes after the ExcelVariable check, so a missing workbook is
            // reported first.
            PropertyException.ThrowIfNull(Password, nameof(Password));
            // GetInteropWorkbook().Application hands the helper the application that owns the
            // workbook rather than the workbook itself.
            ExcelHelper.ProtectSheet(ExcelVariable.GetInteropWorkbook().Application, NameList, ProtectionOptions, Password);
        }
    }
}
