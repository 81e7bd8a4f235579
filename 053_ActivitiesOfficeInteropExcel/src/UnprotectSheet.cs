/*
 * Workflow activity that removes protection from the sheet selection held in the inherited
 * NameList, using a password. Execute checks the workbook variable and the password, then calls
 * ExcelHelper.UnprotectSheet with the workbook's Excel Application object rather than the workbook
 * itself, together with the password and the sheet selection.
 */
using VALVINOR.Core.Attributes;
using ExcelCellProperties;
using Microsoft.Office.Interop.Excel;
using VALVINOR;
using VALVINOR.Core;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Abstracts;
using VALVINOR.Core.Entities;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName(nameof(Activities.Office.InteropExcel.Properties.Resources.UnprotectSheet_ScreenName), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Office.InteropExcel.Properties.Resources.UnprotectSheet_Description), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Office.InteropExcel.Properties.Resources.UnprotectSheet_Representation), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [LocalizablePath(nameof(Activities.Office.InteropExcel.Properties.Resources.InteropExcelSheetActivity_Path), typeof(Activities.Office.InteropExcel.Properties.Resources))]
    [Image(typeof(UnprotectSheet), "Activities.Office.InteropExcel.Icons.unprotect_sheet.svg")]
    [PathIndex(60, 30, 20, 80)]
    public class UnprotectSheet : ExcelWithList
    {
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_Password_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Office.InteropExcel.Properties.Resources.UnprotectSheet_Password_Description), typeof(Activities.Office.InteropExcel.Properties.Resources))]
        [IsRequired(true)]
        public string Password { get; set; }
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            // Only null is rejected here; an empty password string passes this guard and is handed
            // to UnprotectSheet as is.
            PropertyException.ThrowIfNull(Password, nameof(Password));
            ExcelHelper.UnprotectSheet(ExcelVariable.GetInteropWorkbook().Application, Password, NameList);
        }
    }
}
