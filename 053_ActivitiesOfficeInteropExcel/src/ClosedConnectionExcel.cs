/*
 * Closes the workbook held in ExcelVariable. It is the counterpart of the workbook that
 * ConnectExcel opens and marks as closable after work, and it takes no options.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(ClosedConnectionExcel), "Activities.Office.InteropExcel.Icons.closed_connection_excel.svg")]
    [LocalizableScreenName(nameof(Resources.ClosedConnectionExcel_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ClosedConnectionExcel_Description), resourceType: typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ClosedConnectionExcel_Representation), resourceType: typeof(Resources))]
    [PathIndex(60, 30, 120)]
    public class ClosedConnectionExcel : AbstractExcel
    {
        #region Methods

        public override void Execute(int? optionID)
        {
            // A null ExcelVariable fails the contract instead of being treated as already closed.
            CodeContracts.Requires(ExcelVariable != null);

            ExcelVariable.CloseInteropWorkbook();
        }

        #endregion
    }
}
