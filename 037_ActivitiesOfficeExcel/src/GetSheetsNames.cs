/*
 * Reads the sheet names of the workbook from FileName into Result through ExcelHelper.GetSheets.
 * It only reads, so it never saves and ignores NeedSaveAfterWork, and as a child of
 * ExcelActivityBase it has no SheetName.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using ExcelCellProperties.Properties;
using System.Collections.Generic;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.Excel_GetSheetsNames_ScreenName), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Resources.Excel_GetSheetsNames_Representation), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.Excel_GetSheetsNames_Description), resourceType: typeof(Resources))]
[LocalizablePath(pathKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelSheetActivity_Path), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
[PathIndex(new int[] { 60, 20, 10, 10 })]
public class GetSheetsNames : ExcelActivityBase
{
    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_GetSheetsNames_ListResult_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_GetSheetsNames_ListResult_Description), resourceType: typeof(Resources))]
    [IsOut(true)]
    public List<string> Result { get; set; }

    public override void Execute(int? optionID)
    {
        var book = FileName.GetNpoiWorkbook();

        // Result is replaced with the helper's list, the same list ClearSheet indexes by position.
        Result = ExcelHelper.GetSheets(book);
    }
}
