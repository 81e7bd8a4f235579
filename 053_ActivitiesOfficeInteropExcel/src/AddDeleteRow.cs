/*
 * Adds or deletes a run of rows in the connected workbook, depending on the option the activity
 * runs under. Execute and GetRepresentation branch on the same ModeAddDeleteRow values, so a null
 * option both shows the Add text and runs the insert. Row and CountRow go to ExcelHelper
 * unchanged.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Enums;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(AddDeleteRow), "Activities.Office.InteropExcel.Icons.add_delete_row.svg")]
    [LocalizableScreenName("Excel_AddDeleteRow_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_AddDeleteRow_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableOptionList(typeof(ExcelCellProperties.Properties.Resources), "Excel_AddDeleteRow_Option0", "Excel_AddDeleteRow_Option1")]
    [LocalizableOptionsDescriptions(typeof(ExcelCellProperties.Properties.Resources), "Excel_AddDeleteRow_Option0_Description", "Excel_AddDeleteRow_Option1_Description")]
    [LocalizablePath("InteropExcelRowsColumnsActivity_Path", typeof(Resources))]
    [PathIndex(60, 30, 70, 30)]
    public class AddDeleteRow : ExcelWithList
    {
        #region Properties

        /// <summary>
        /// First row of the run. It is passed straight to the helper with no range check here, so
        /// with both defaults of 1 the helper is asked for a single row at row 1.
        /// </summary>
        [LocalizableScreenName("Excel_RowNumber_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_RowNumber_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired]
        public int Row { get; set; } = 1;

        [LocalizableScreenName("Excel_CountRow_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_CountRow_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired]
        public int CountRow { get; set; } = 1;

        #endregion

        #region Methods

        /// <summary>
        /// A null option is treated as Add, matching the representation; any other option falls
        /// through to deletion.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Both branches read the workbook from ExcelVariable, so it is checked once before the
            // branch.
            CodeContracts.Requires(ExcelVariable != null);

            if (optionID == null || optionID == (int)ModeAddDeleteRow.Add)
            {
                ExcelHelper.AddEmptyRow(ExcelVariable.GetInteropWorkbook(), NameList, Row, CountRow);
            }
            else
            {
                // Reached for Delete and also for any option value outside the enum, even though
                // GetRepresentation shows an empty string for such values.
                ExcelHelper.DeleteRow(ExcelVariable.GetInteropWorkbook(), NameList, Row, CountRow);
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // Unknown option values map to an empty string rather than to an exception.
            return optionID switch
            {
                null or (int)ModeAddDeleteRow.Add => Resources.ExcelInterop_AddDeleteRow_Option0_Representation,
                (int)ModeAddDeleteRow.Delete => Resources.ExcelInterop_AddDeleteRow_Option1_Representation,
                _ => string.Empty,
            };
        }

        #endregion
    }
}
