/*
 * Empties a sheet by deleting it and adding a new sheet with the same name, then moving that sheet
 * back to its old position. An empty SheetName means the first sheet. The comparer class orders
 * cell addresses column-first.
 */
using VALVINOR.Core.Attributes;
using System;
using System.Collections.Generic;
using Activities.Office.Excel.Helpers;
using ExcelCellProperties.Properties;
using NPOI.SS.Util;
using NPOI.SS.UserModel;

namespace Activities.Office.Excel;

/// <summary>
/// Compares Column first and looks at Row only on a tie. For example, A5 (column 0) sorts before B1
/// (column 1).
/// </summary>
internal class CellAddressComparer : Comparer<CellAddress>
{
    public override int Compare(CellAddress x, CellAddress y)
    {
        int result = x.Column.CompareTo(y.Column);
        if (result == 0) 
        {
            result = x.Row.CompareTo(y.Row);
        }
        return result;
    }
}

[LocalizableScreenName(screenNameKey: nameof(Resources.Excel_ClearSheet_ScreenName), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.Excel_ClearSheet_Description), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Resources.Excel_ClearSheet_Representation), resourceType: typeof(Resources))]
[LocalizablePath(pathKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelSheetActivity_Path), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
[PathIndex(new int[] { 60, 20, 10, 40 })]
public class ClearSheet : ExcelActivityWithListBase
{
    public override void Execute(int? optionID)
    {
        var book = FileName.GetNpoiWorkbook();
        var sheetsNames = ExcelHelper.GetSheets(book);

        // With SheetName empty, the first listed name is used, which throws if the list is empty.
        var sheetName = string.IsNullOrEmpty(SheetName) ? sheetsNames[0] : (string)SheetName;
        // FindIndex returns -1 when no sheet has that name, and the rebuild and save below are
        // then skipped without error.
        var sheetIndex = string.IsNullOrEmpty(SheetName) ? 0 : sheetsNames.FindIndex(x => x == SheetName);

        if (sheetIndex >= 0)
        {
            // The order matters: removing first frees the name for AddSheet, and SetSheetOrder
            // then moves the new sheet to the old index, so a sheet that sat at index 2 returns to
            // index 2.
            ExcelHelper.RemoveSheet(book, sheetName);
            ExcelHelper.AddSheet(book, sheetName);
            ExcelHelper.SetSheetOrder(book, sheetName, sheetIndex);

            if (FileName.NeedSaveAfterWork)
                ExcelHelper.WriteWorkbookToFile(book, FileName.PathToBook);

        }

    }
}
