/*
 * Deletes the worksheet chosen by the inherited NameList selector from the Excel workbook held in
 * ExcelVariable, through interop.
 */
using ActivityRes = Activities.Office.InteropExcel.Properties.Resources;
using ExcelCellProperties.Properties;
using VALVINOR;
using VALVINOR.Core.Attributes;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName("Excel_RemoveSheet_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("RemoveSheet_Representation", typeof(ActivityRes))]
    [LocalizableDescription("Excel_RemoveSheet_Description", typeof(Resources))]
    [LocalizablePath("InteropExcelSheetActivity_Path", typeof(ActivityRes))]
    [Image(typeof(RemoveSheet), "Activities.Office.InteropExcel.Icons.remove_sheet.svg")]
    [PathIndex(60, 30, 20, 50)]
    public class RemoveSheet : Abstracts.ExcelWithList
    {
        #region Methods
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));

            // The helper receives the workbook's Application object rather than the workbook
            // itself, together with the sheet selector. Only ExcelVariable is checked before the
            // call.
            ExcelHelper.RemoveSheet(ExcelVariable.GetInteropWorkbook().Application, NameList);
        }
        #endregion
    }
}
