using Activities.CommonExcel;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;

namespace Activities.Office.InteropExcel.Abstracts
{
    /// <summary>
    /// Base of the Excel (COM) activities: they work on the workbook ConnectExcel opened.
    /// </summary>
    [LocalizablePath(nameof(Resources.InteropExcelActivityBase_Path), typeof(Resources))]
    public abstract class AbstractExcel : Activity
    {
        [LocalizableScreenName(nameof(Resources.ExcelVariable_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ExcelVariable_Description), typeof(Resources))]
        [IsRequired]
        public CommonExcelWorkbook ExcelVariable { get; set; }
    }

    /// <summary>
    /// Base of the activities that work on one sheet, chosen by name (empty: the active sheet).
    /// </summary>
    public abstract class ExcelWithList : AbstractExcel
    {
        [LocalizableScreenName(nameof(ExcelCellProperties.Properties.Resources.Excel_SheetName_ScreenName), typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription(nameof(ExcelCellProperties.Properties.Resources.Excel_SheetName_Description), typeof(ExcelCellProperties.Properties.Resources))]
        public ExcelSheetSelector NameList { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_SheetName;
    }
}
