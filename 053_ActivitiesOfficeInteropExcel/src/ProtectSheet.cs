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
    using Word = Properties.Resources;


    [LocalizableScreenName(nameof(Word.ProtectSheet_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(Word.ProtectSheet_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(Word.ProtectSheet_Representation), typeof(Word))]
    [LocalizablePath(nameof(Word.InteropExcelSheetActivity_Path), typeof(Properties.Resources))]
    [Image(typeof(ProtectSheet), "Activities.Office.InteropExcel.Icons.protect_sheet.svg")]
    [PathIndex(60, 30, 20, 70)]
    public class ProtectSheet : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellPropRes.Excel_Password_ScreenName), typeof(ExcelCellPropRes))]
        [LocalizableDescription(nameof(ExcelCellPropRes.Excel_Password_Description), typeof(ExcelCellPropRes))]
        [IsRequired]
        public string Password { get; set; }

        [LocalizableScreenName(nameof(Word.ProtectionOptions_pOpt_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Word.ProtectionOptions_pOpt__Description), typeof(Properties.Resources))]
        [IsMultipleEnumOptionsPicker]
        public SheetProtectionOptionsEnum ProtectionOptions { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            // Only null is rejected; an empty password is passed on as entered.
            PropertyException.ThrowIfNull(Password, nameof(Password));
            // The helper receives the Application, not the bound workbook, to locate the sheet.
            ExcelHelper.ProtectSheet(ExcelVariable.GetInteropWorkbook().Application, NameList, ProtectionOptions, Password);
        }
    }
}
