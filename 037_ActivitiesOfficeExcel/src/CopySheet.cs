/*
 * Duplicates an existing sheet under a new name in the workbook from FileName and saves when
 * requested. It derives from ExcelActivityBase rather than the list base, so it has no SheetName
 * and declares its own source and target name properties. ReadProps registers those two without a
 * captured value. Every other public read-write property carries the value read from the instance
 * that builds the list.
 */
using Activities.Office.Excel.Helpers;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using ExcelCellProperties.Properties;
using System;
using System.Linq;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.Excel_CopySheet_ScreenName), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.Excel_CopySheet_Description), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelNpoi_CopySheet_Representation), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
[LocalizablePath(pathKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelSheetActivity_Path), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
[PathIndex(new int[] { 60, 20, 10, 30 })]
public class CopySheet : ExcelActivityBase
{
    [LocalizableScreenName(screenNameKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelCopySheet_ExistingSheetName_ScreenName), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
    [LocalizableDescription(descriptionKey: nameof(Activities.Office.Excel.Properties.Resources.ExcelCopySheet_ExistingSheetName_Description), resourceType: typeof(Activities.Office.Excel.Properties.Resources))]
    public ExcelSheetSelector ExistingSheetName { get; set; } = Resources.Excel_Sample_SheetName;

    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_NewSheetName_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_NewSheetName_Description), resourceType: typeof(Resources))]
    [IsRequired(true)]
    public string NewSheetName { get; set; } = Resources.Excel_Sample_NewSheetName;

    public override void Execute(int? optionID)
    {
        var book = FileName.GetNpoiWorkbook();

        // ExcelHelper.CopySheet decides the outcome when the source is missing or the target name
        // is taken.
        ExcelHelper.CopySheet(book, ExistingSheetName, NewSheetName);

        if (FileName.NeedSaveAfterWork)
        {
            ExcelHelper.WriteWorkbookToFile(book, FileName.PathToBook);
        }
    }

    // The list is stored per Type through GetOrAdd. Once an entry exists for a type, the factory
    // does not run again, and the stored values come from the instance that created the entry.
    protected override void ReadProps(Type type)
    {
        Properties = _defaultProperties.GetOrAdd(type, t =>
            t.GetProperties()
                .Where(prop => prop.CanRead && prop.CanWrite
                                            && prop.SetMethod.IsPublic && prop.GetMethod.IsPublic)
                .Select(prop => prop.Name.Equals(nameof(ExistingSheetName))
                                    || prop.Name.Equals(nameof(NewSheetName)) ? new Property(prop) : new Property(prop, prop.GetValue(this)))
                .ToList()
                .AsReadOnly()
        );
    }
}
