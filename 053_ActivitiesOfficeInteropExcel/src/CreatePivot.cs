/*
 * Builds a pivot table from a cell range of the connected workbook by handing every setting to
 * ExcelHelper.CreateNewPivot in one call. The row, column and value field settings are plain
 * strings, the summary function is an enum value and PivotOnNewPage is a flag. The class itself
 * only checks that the required inputs are not null.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using System;
using System.Diagnostics.CodeAnalysis;
using Activities.CommonExcel;
using Activities.Office.InteropExcel.Enums;
using Activities.Office.InteropExcel.Helpers;
using Microsoft.Office.Interop.Excel;
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Properties;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(CreatePivot), "Activities.Office.InteropExcel.Icons.create_pivot.svg")]
    [LocalizableScreenName("CreatePivot_ScreenName", typeof(Resources))]
    [LocalizableDescription("CreatePivot_Description", typeof(Resources))]
    [LocalizableRepresentation("CreatePivot_Representation", typeof(Resources))]
    [PathIndex(60, 30, 100)]
    public class CreatePivot : ExcelWithList
    {
        #region Properties

        /// <summary>
        /// Source data range. Its default comes from the Excel_Sample_Range resource.
        /// </summary>
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired]
        public ExcelCellRangeSelector Range { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_Range;

        [LocalizableScreenName("CreatePivot_TableName_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_TableName_Description", typeof(Resources))]
        [IsRequired]
        public string TableName { get; set; }

        /// <summary>
        /// Cell where the pivot is placed. It is passed as text, with no parsing here.
        /// </summary>
        [LocalizableScreenName("CreatePivot_TableResultCell_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_TableResultCell_Description", typeof(Resources))]
        [IsRequired]
        public string TableResultCell { get; set; }

        [LocalizableScreenName("CreatePivot_RowParameters_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_ColumnParameters_Description", typeof(Resources))]
        [IsRequired]
        public string RowParameters { get; set; }

        [LocalizableScreenName("CreatePivot_ColumnParameters_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_ColumnParameters_Description", typeof(Resources))]
        [IsRequired]
        public string ColumnParameters { get; set; }

        [LocalizableScreenName("CreatePivot_ValueParameters_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_ColumnParameters_Description", typeof(Resources))]
        [IsRequired]
        public string ValueParameters { get; set; }

        /// <summary>
        /// Enum value for the summary function, passed unchanged. Because it is a value type, it is
        /// left out of the null checks.
        /// </summary>
        [LocalizableScreenName("CreatePivot_Function_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_ColumnParameters_Description", typeof(Resources))]
        [IsRequired]
        public XlConsolidationFunctionType Function { get; set; }

        /// <summary>
        /// Defaults to false and is forwarded as the last helper argument with no check.
        /// </summary>
        [LocalizableScreenName("CreatePivot_PivotOnNewPage_ScreenName", typeof(Resources))]
        [LocalizableDescription("CreatePivot_PivotOnNewPage_Description", typeof(Resources))]
        public bool PivotOnNewPage { get; set; }

        #endregion

        #region Method

        [SuppressMessage("Design", "CC0015:Complexity", Justification = "The function checks the values.")]
        public override void Execute(int? optionID)
        {
            // These checks cover only null. Empty strings for the table name, result cell or field
            // lists pass through to the helper.
            CodeContracts.Requires(ExcelVariable != null);
            CodeContracts.Requires(Range != null);
            CodeContracts.Requires(TableName != null);
            CodeContracts.Requires(TableResultCell != null);
            CodeContracts.Requires(ColumnParameters != null);
            CodeContracts.Requires(RowParameters != null);
            CodeContracts.Requires(ValueParameters != null);

            // The argument order differs from the property order: RowParameters comes before
            // ColumnParameters, and NameList and Function come after ValueParameters. Keep it in
            // step with the helper's parameters when editing.
            ExcelHelper.CreateNewPivot(ExcelVariable.GetInteropWorkbook(), Range, TableName, TableResultCell, RowParameters, ColumnParameters, ValueParameters, NameList, Function, PivotOnNewPage);
        }

        #endregion
    }
}
