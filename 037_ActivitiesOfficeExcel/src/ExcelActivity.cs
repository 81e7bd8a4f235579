/*
 * Defines the two abstract bases of the Excel activities. ExcelActivityBase holds FileName, the
 * workbook object that subclasses load from and save back through; its attributes supply the icon,
 * the .xls and .xlsx file suggestion and the platform list. ExcelActivityWithListBase adds
 * SheetName and overrides property discovery so that SheetName is registered without a value
 * captured from the instance.
 */
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Enums;
using System;
using System.Linq;
using VALVINOR.Core;
using Activities.CommonExcel;
using System.Reflection;

namespace Activities.Office.Excel;

[LocalizablePath(pathKey: nameof(Resources.ExcelActivityBase_Path), resourceType: typeof(Resources))]
[Image(typeof(ExcelActivityBase), "Activities.Office.Excel.Icons.microsoft_excel.png")]
[SuggestedForFileTypes(nameof(FileName), new[] { ".xls", ".xlsx" })]
[PlatformCompatibility(PlatformCompatibilityTypes.NET_Core, PlatformCompatibilityTypes.Windows)]
public abstract class ExcelActivityBase : Activity
{
    // Subclasses call GetNpoiWorkbook on this object and read NeedSaveAfterWork and PathToBook
    // from it to decide whether and where to write.
    [LocalizableScreenName(screenNameKey: nameof(Resources.Excel_FilePath_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.Excel_FilePath_Description), resourceType: typeof(Resources))]
    [IsFilePathChooser(FileType.SaveAndOpen, true)]
    [IsRequired(true)]
    public CommonExcelWorkbook FileName { get; set; }
}

public abstract class ExcelActivityWithListBase : ExcelActivityBase
{
    /// <summary>
    /// Some subclasses treat an empty SheetName as the first sheet: ClearSheet and
    /// FindCellsByString do.
    /// </summary>
    [LocalizableScreenName(screenNameKey: nameof(ExcelCellProperties.Properties.Resources.Excel_SheetName_ScreenName), resourceType: typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription(descriptionKey: nameof(ExcelCellProperties.Properties.Resources.Excel_SheetName_Description), resourceType: typeof(ExcelCellProperties.Properties.Resources))]
    public ExcelSheetSelector SheetName { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_SheetName;

    /// <summary>
    /// Keyed per Type through GetOrAdd, so the values of other properties come from the instance
    /// that first fills the entry. CopySheet repeats this pattern for its own two name properties.
    /// </summary>
    protected override void ReadProps(Type type)
    {
        Properties = _defaultProperties.GetOrAdd(type, t =>
                    t.GetProperties()
                    .Where(prop => prop.CanRead && prop.CanWrite
                                   && prop.SetMethod.IsPublic && prop.GetMethod.IsPublic)
                    .Select(prop => prop.Name.Equals(nameof(SheetName)) ? new Property(prop) : new Property(prop, prop.GetValue(this)))
                    .ToList()
                    .AsReadOnly()
        );
    }
}
