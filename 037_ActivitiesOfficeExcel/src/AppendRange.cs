/*
 * Appends the rows of DataTable, optionally headed by its column names, to the end of a sheet. The
 * workbook and the sheet are fetched with their create flags set, and the result is saved when
 * requested.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using ExcelCellProperties.Properties;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System.Data;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.Excel_AppendRange_ScreenName), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.Excel_AppendRange_Description), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Resources.Excel_AppendRange_Representation), resourceType: typeof(Resources))]
[PathIndex(new int[] { 60, 20, 100 })]
public class AppendRange : ExcelActivityWithListBase
{
    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_InDataTable_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_InDataTable_Description), resourceType: typeof(Resources))]
    [IsRequired(true)]
    public DataTable DataTable { get; set; }

    // Defaults to true, so a header row is requested unless this is switched off.
    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_WriteHeaders_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_WriteHeaders_Description), resourceType: typeof(Resources))]
    public bool AddHeaders { get; set; } = true;

    public override void Execute(int? optionID)
    {
        // Unlike the other activities in this folder, both lookups pass create flags (withCreate,
        // addSheetIfNotExist), so a missing file or sheet is handed to the helpers to create
        // instead of being looked up only.
        IWorkbook book = FileName.GetNpoiWorkbook(withCreate: true);
        ISheet sheet = ExcelHelper.GetSheetByName(book, sheetName: SheetName, addSheetIfNotExist: true);

        // DataTable is passed as it is; Execute does not check it for null.
        ExcelHelper.AppendRange(sheet, AddHeaders, DataTable);

        if (FileName.NeedSaveAfterWork)
        {
            ExcelHelper.WriteWorkbookToFile(book, FileName.PathToBook);
        }
    }
}
