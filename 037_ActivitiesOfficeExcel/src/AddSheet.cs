/*
 * Adds a sheet named by SheetName to the workbook loaded from FileName and writes the workbook
 * back to PathToBook when NeedSaveAfterWork is set.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using ExcelCellProperties.Properties;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.Excel_AddSheet_ScreenName), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.Excel_AddSheet_Description), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Resources.Excel_AddSheet_Representation), resourceType: typeof(Resources))]
[LocalizablePath(pathKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelSheetActivity_Path), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
[PathIndex(new int[] { 60, 20, 10, 20 })]
public class AddSheet : ExcelActivityWithListBase
{
    public override void Execute(int? optionID)
    {
        var book = FileName.GetNpoiWorkbook();

        // ExcelHelper.AddSheet, not this class, decides what happens when a sheet of that name
        // already exists.
        ExcelHelper.AddSheet(book, SheetName);

        if (FileName.NeedSaveAfterWork)
        {
            ExcelHelper.WriteWorkbookToFile(book, FileName.PathToBook);
        }
    }
}
