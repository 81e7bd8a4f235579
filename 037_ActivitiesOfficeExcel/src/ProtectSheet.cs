/*
 * Activity that password-protects one sheet of a workbook. It loads the workbook, protects the
 * sheet named by SheetName with Password, and writes the workbook back to its path only when the
 * file selector asks for a save after work.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using ExcelCellProperties.Properties;
using System.Security.AccessControl;
using ActivityResources = Activities.Office.Excel.Properties.Resources;

namespace Activities.Office.Excel
{
    [LocalizableScreenName(nameof(Resources.Excel_ProtectSheet_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.Excel_ProtectSheet_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Excel_ProtectSheet_Description), typeof(Resources))]
    [LocalizablePath(nameof(ActivityResources.ExcelSheetActivity_Path), typeof(ActivityResources))]
    [PathIndex(new int[] { 60, 20, 10, 70 })]
    public class ProtectSheet : ExcelActivityWithListBase
    {
        [LocalizableScreenName(nameof(Resources.Excel_Password_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Excel_Password_Description), typeof(Resources))]
        [IsRequired(true)]
        public string Password { get; set; }

        // The write happens after protection, so the saved file includes it. When no save is
        // needed, the change stays only on the loaded workbook object.
        public override void Execute(int? optionID)
        {
            var workbook = FileName.GetNpoiWorkbook(false);
            ExcelHelper.ProtectSheet(workbook, SheetName, Password);
            if (FileName.NeedSaveAfterWork)
            {
                ExcelHelper.WriteWorkbookToFile(workbook, FileName.PathToBook);
            }
        }
    }
}
