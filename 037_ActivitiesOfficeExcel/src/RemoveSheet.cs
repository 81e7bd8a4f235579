/*
 * Activity that deletes the sheet named by SheetName from the loaded workbook. It writes the
 * workbook back to its path only when the file selector requests saving after work; otherwise the
 * removal stays in memory.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using ExcelCellProperties.Properties;
using System.Security.AccessControl;
using ActivityResources = Activities.Office.Excel.Properties.Resources;

namespace Activities.Office.Excel
{
    [LocalizableScreenName(nameof(Resources.Excel_RemoveSheet_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.Excel_RemoveSheet_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Excel_RemoveSheet_Description), typeof(Resources))]
    [LocalizablePath(nameof(ActivityResources.ExcelSheetActivity_Path), typeof(ActivityResources))]
    [PathIndex(new int[] { 60, 20, 10, 50 })]
    public class RemoveSheet : ExcelActivityWithListBase
    {
        public override void Execute(int? optionID)
        {
            var workbook = FileName.GetNpoiWorkbook(false);
            ExcelHelper.RemoveSheet(workbook, SheetName);
            if (FileName.NeedSaveAfterWork)
            {
                ExcelHelper.WriteWorkbookToFile(workbook, FileName.PathToBook);
            }
        }

    }
}
