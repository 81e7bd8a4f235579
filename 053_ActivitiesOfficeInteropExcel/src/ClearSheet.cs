/*
 * Empties a sheet by deleting it and adding a new sheet with the same name at the same position.
 * The activity refuses to run when the active workbook is read-only. With no NameList the first
 * sheet is used, and a name that is not in the workbook makes it do nothing.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;
using System;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(ClearSheet), "Activities.Office.InteropExcel.Icons.clear_sheet.svg")]
    [LocalizableScreenName("Excel_ClearSheet_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_ClearSheet_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("ExcelInterop_ClearSheet_Representation", typeof(Resources))]
    [LocalizablePath("InteropExcelSheetActivity_Path", typeof(Resources))]
    [PathIndex(60, 30, 20, 40)]
    public class ClearSheet : ExcelWithList
    {
        #region Methods

        public override void Execute(int? optionID)
        {
            CodeContracts.Requires(ExcelVariable != null);

            var wkbook = ExcelVariable.GetInteropWorkbook();

            // The check reads Application.ActiveWorkbook, not wkbook itself, and throws before any
            // sheet is removed.
            if (wkbook.Application.ActiveWorkbook.ReadOnly)
            {
                throw new InvalidOperationException(Resources.Exception_ReadOnlyModeEnabled);
            }

            var sheetList = ExcelHelper.GetSheetsInWorbook(wkbook);
            var sheetName = string.IsNullOrEmpty(NameList) ? sheetList[0] : (string)NameList;
            // Example: with sheets [Data, Report], NameList Report gives index 1, while NameList
            // Missing gives -1 and skips the block.
            var index = string.IsNullOrEmpty(NameList) ? 0 : sheetList.FindIndex(x => x == NameList);

            if (index >= 0)
            {
                ExcelHelper.RemoveSheet(wkbook.Application, sheetName);
                // Removal comes first so that the name is free again when the replacement is
                // added. SetSheetOrder then moves the new sheet back to the old index.
                ExcelHelper.AddSheet(wkbook.Application, sheetName);
                ExcelHelper.SetSheetOrder(wkbook, sheetName, index);
            }
        }

        #endregion
    }
}
