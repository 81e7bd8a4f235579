/*
 * Either clears the contents of a cell range or deletes the range and shifts the neighbouring
 * cells, on one sheet, then saves when requested. The option ID chooses the branch, and Shift is
 * used only by the delete branch.
 */
using Activities.Office.Excel.Enums;
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.ExcelDeleteRange_ScreenName), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Resources.ExcelDeleteRange_Representation), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.ExcelDeleteRange_Description), resourceType: typeof(Resources))]
[LocalizableOptionList(resourceType: typeof(Resources), nameof(Resources.ExcelDeleteRange_Option0), nameof(Resources.ExcelDeleteRange_Option1))]
[LocalizableOptionsDescriptions(resourceType: typeof(Resources), nameof(Resources.ExcelDeleteRange_Option0_Description), nameof(Resources.ExcelDeleteRange_Option1_Description))]
[PathIndex(new int[] { 60, 20, 160 })]
public class DeleteRange : ExcelActivityWithListBase
{
    // Defaults to the sample range text from the cell-properties resources.
    [LocalizableScreenName(screenNameKey: nameof(ExcelCellProperties.Properties.Resources.Excel_Range_ScreenName), resourceType: typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription(descriptionKey: nameof(ExcelCellProperties.Properties.Resources.Excel_Range_Description), resourceType: typeof(ExcelCellProperties.Properties.Resources))]
    [IsRequired(true)]
    public ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

    // The Options attribute ties Shift to the listed option ID; Execute passes it only to
    // DeleteRange.
    [Options(new int[] { (int)AddDelRow.DeleteRow })]
    [LocalizableScreenName(screenNameKey: nameof(Resources.ExcelDeleteRange_Shift_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.ExcelDeleteRange_Shift_Description), resourceType: typeof(Resources))]
    public DeleteRangeType Shift { get; set; }

    public override void Execute(int? optionID)
    {
        var book = FileName.GetNpoiWorkbook();
        var sheet = ExcelHelper.GetSheetByName(book, SheetName);

        // The option ID is matched against ClearDelete values. Any other value, including null,
        // matches neither branch, so no range is touched.
        if (optionID == (int)ClearDelete.Clear)
        {
            ExcelHelper.ClearRange(sheet, Range);
        }
        else if (optionID == (int)ClearDelete.Delete)
        {
            ExcelHelper.DeleteRange(sheet, Range, Shift);
        }

        // This check runs even when neither branch ran, so an unmodified workbook can still be
        // written.
        if (FileName.NeedSaveAfterWork)
            ExcelHelper.WriteWorkbookToFile(book, FileName.PathToBook);
    }
}
