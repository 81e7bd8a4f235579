/*
 * Passes a DataTable, a header flag and the sheet chosen by NameList to ExcelHelper.AppendRange
 * for the connected workbook. The class itself only checks that its inputs exist.
 */
using Activities.CommonExcel;
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;
using System.Data;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(AppendRange), "Activities.Office.InteropExcel.Icons.range.svg")]
    [LocalizableScreenName("Excel_AppendRange_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_AppendRange_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("ExcelInterop_AppendRange_Representation", typeof(Resources))]
    [LocalizablePath("InteropExcelRangesActivity_Path", typeof(Resources))]
    [PathIndex(60, 30, 80, 50)]
    public class AppendRange : ExcelWithList
    {
        #region Properties

        [LocalizableScreenName("Excel_InDataTable_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_InDataTable_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired]
        public DataTable DataTable { get; set; }

        /// <summary>
        /// Defaults to true and is forwarded unchanged as the helper's header flag.
        /// </summary>
        [LocalizableScreenName("Excel_WriteHeaders_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_WriteHeaders_Description", typeof(ExcelCellProperties.Properties.Resources))]
        public bool AddHeaders { get; set; } = true;

        #endregion

        #region Methods

        public override void Execute(int? optionID)
        {
            // Both inputs are checked before the workbook is taken from ExcelVariable. An empty
            // table passes this check and is handed to the helper as it is.
            CodeContracts.Requires(DataTable != null);
            CodeContracts.Requires(ExcelVariable != null);
            ExcelHelper.AppendRange(ExcelVariable.GetInteropWorkbook(), DataTable, AddHeaders, NameList);
        }

        #endregion
    }
}
