/*
 * Adds a sheet named by NameList through the Excel application that owns the connected workbook,
 * rather than through the workbook itself.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(AddSheet), "Activities.Office.InteropExcel.Icons.add_sheet.svg")]
    [LocalizableScreenName("Excel_AddSheet_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_AddSheet_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("ExcelInterop_AddSheet_Representation", typeof(Resources))]
    [LocalizablePath("InteropExcelSheetActivity_Path", typeof(Resources))]
    [PathIndex(60, 30, 20, 20)]
    public class AddSheet : ExcelWithList
    {
        #region Methods

        public override void Execute(int? optionID)
        {
            // The workbook's Application is dereferenced next, so a missing connection has to be
            // rejected first. The option value is ignored.
            CodeContracts.Requires(ExcelVariable != null);
            ExcelHelper.AddSheet(ExcelVariable.GetInteropWorkbook().Application, NameList);
        }

        #endregion
    }
}
