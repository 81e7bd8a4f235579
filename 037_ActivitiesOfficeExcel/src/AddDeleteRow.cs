/*
 * Inserts or removes a block of rows in one sheet of a workbook loaded through NPOI, then writes
 * the workbook back to its path when the workbook object asks for a save. Execute checks the
 * 1-based row and the count, turns the row into a 0-based index, and picks the ExcelHelper call
 * from the option ID. GetRepresentation maps the same option IDs to display text.
 */
using Activities.Office.Excel.Enums;
using Activities.Office.Excel.Helpers;
using VALVINOR.Core.Attributes;
using ExcelCellProperties.Properties;
using NPOI.SS.UserModel;
using System;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.Excel_AddDeleteRow_ScreenName), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.Excel_AddDeleteRow_Description), resourceType: typeof(Resources))]
[LocalizableOptionList(resourceType:typeof(Resources), nameof(Resources.Excel_AddDeleteRow_Option0), nameof(Resources.Excel_AddDeleteRow_Option1))]
[LocalizableOptionsDescriptions(resourceType:typeof(Resources), nameof(Resources.Excel_AddDeleteRow_Option0_Description), nameof(Resources.Excel_AddDeleteRow_Option1_Description))]
[PathIndex(new int[] { 60, 20, 150 })]
public class AddDeleteRow : ExcelActivityWithListBase
{
    // Row is 1-based as the user enters it; Execute subtracts one, so Row 1 addresses NPOI row
    // index 0.
    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_RowNumber_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_RowNumber_Description), resourceType: typeof(Resources))]
    [IsRequired(true)]
    public int Row { get; set; } = 1;

    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_CountRow_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_CountRow_Description), resourceType: typeof(Resources))]
    [IsRequired(true)]
    public int CountRow { get; set; } = 1;

    public override void Execute(int? optionID)
    {
        // Zero or negative values are rejected before the workbook is opened, so nothing is loaded
        // or written on bad input.
        if (Row <= 0 || CountRow <= 0) 
        {
            throw new ArgumentOutOfRangeException(Activities.Office.Excel.Properties.Resources.Exception_RowLessZero);
        }

        IWorkbook book = FileName.GetNpoiWorkbook();
        ISheet sheet = ExcelHelper.GetSheetByName(book, SheetName);

        switch (optionID)
        {
            case (int)AddDelRow.AddEmptyRow:
                // For example, Row 3 and CountRow 2 pass start index 2 and count 2.
                ExcelHelper.AddEmptyRow(sheet, Row - 1, CountRow);
                break;
            case (int)AddDelRow.DeleteRow:
                ExcelHelper.DeleteRow(sheet, Row - 1, CountRow);
                break;
            default:
                // Any other option ID, including null, throws after the workbook is loaded but
                // before any save.
                throw new ArgumentOutOfRangeException(nameof(optionID));
        }

        // The file is written only when NeedSaveAfterWork is set; otherwise no file is written
        // here.
        if (FileName.NeedSaveAfterWork)
        {
            ExcelHelper.WriteWorkbookToFile(book, FileName.PathToBook);
        }
    }

    public override string GetRepresentation(int? optionID)
    {
        switch (optionID)
        { 
            // A null option shares the add-rows text with option 0.
            case null:
            case (int)AddDelRow.AddEmptyRow:
                return Resources.Excel_AddDeleteRow_Option0_Representation;
            case (int)AddDelRow.DeleteRow:
                return Resources.Excel_AddDeleteRow_Option1_Representation;
            // Unknown options give an empty representation instead of throwing, unlike Execute.
            default: 
                return string.Empty;
        }
    }
}
