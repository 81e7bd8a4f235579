/*
 * Reads an Excel range through interop into a DataTable in a single call, using the Range address,
 * the AddHeaders flag and the inherited sheet selector NameList.
 */
using System;
using ActivityRes = Activities.Office.InteropExcel.Properties.Resources;
using ExcelCellProperties.Properties;
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using System.Data;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName("Excel_ReadRange_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("ReadRange_Representation", typeof(ActivityRes))]
    [LocalizableDescription("Excel_ReadRange_Description", typeof(Resources))]
    [LocalizablePath("InteropExcelRangesActivity_Path", typeof(ActivityRes))]
    [Image(typeof(ReadRangeNew), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 20)]
    public class ReadRangeNew : Abstracts.ExcelWithList
    {
        #region Properties
        [LocalizableScreenName("Excel_Range_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = Resources.Excel_Sample_Range;

        [LocalizableScreenName("Excel_ReadHeaders_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_ReadHeaders_Description", typeof(Resources))]
        public bool AddHeaders { get; set; } = true;


        [LocalizableScreenName("Excel_DataTableResult_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_DataTableResult_Description", typeof(Resources))]
        [IsOut()]
        public DataTable DataTable { get; set; }
        #endregion
        
        #region Methods
        public override void Execute(int? optionID)
        {
            // Range is checked before ExcelVariable, so when both are null the error names Range.
            PropertyException.ThrowIfNull(Range, nameof(Range));
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));


            try
            {
                // The address is cast to a string and upper-cased before it reaches the helper, so
                // an entry such as "a1:c5" is passed as "A1:C5".
                DataTable = ExcelHelper.ReadRange(ExcelVariable.GetInteropWorkbook(), ((string)Range).ToUpper(), AddHeaders, NameList);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // A COM exception whose message is exactly this text becomes an ArgumentException
                // carrying the ReadRange_NameNotFound_Exception resource. Any other COM exception
                // is rethrown, and exceptions of other types are not caught here.
                if (e.Message == "0x800A03EC")
                {
                    throw new ArgumentException(ActivityRes.ReadRange_NameNotFound_Exception);
                }
                throw e;
            }
        }
        #endregion
    }
}
