/*
 * Reads an Excel range through interop in batches of rows, one batch per loop iteration, and hands
 * each batch out as a DataTable together with a running Counter. InitializeLoop validates the
 * inputs, clips the requested range to the area ExcelHelper reports for the sheet and sets the
 * first data row. The loop base then drives CanIterate, GetDataForIteration and IncrementIterator,
 * and Reset restores the start row and counter. The private fields carry the clipped range, header
 * range, current row and batch count between these calls.
 */
using Activities.CommonExcel;
using ActivityRes = Activities.Office.InteropExcel.Properties.Resources;
using ExcelCellProperties.Properties;
using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using ExcelCellProperties;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using System.Data;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizablePath("InteropExcelRangesActivity_Path", typeof(ActivityRes))]
    [LocalizableScreenName("ReadRangeInLoop_ScreenName", typeof(ActivityRes))]
    [LocalizableDescription("ReadRangeInLoop_Description", typeof(ActivityRes))]
    [LocalizableRepresentation("ReadRangeInLoop_Representation", typeof(ActivityRes))]
    [Image(typeof(ReadRangeInLoop), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 21)]
    public class ReadRangeInLoop : LoopActivity
    {
        #region Variables
        /// <summary>
        /// The requested range intersected with the range ExcelHelper.GetExcelRange returns for the
        /// sheet; every batch is cut from it.
        /// </summary>
        private ExcelRange _targetReducedRange;
        private ExcelRange _headerRange;
        /// <summary>
        /// Row number where the next batch starts. It begins one row below the top when AddHeaders
        /// is true, so the header row is not read as data.
        /// </summary>
        private int _currentRowIndex;
        /// <summary>
        /// Number of batches produced since the last reset, copied into Counter after each batch.
        /// </summary>
        private int _currentCounter;

        private SerializableApplication interopExcel;
        #endregion


        #region Properties
        [LocalizableScreenName("ExcelVariable_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("ExcelVariable_Description", typeof(ActivityRes))]
        [IsRequired(true)]
        public CommonExcelWorkbook ExcelVariable { get; set; }

        [LocalizableScreenName("Excel_SheetName_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_SheetName_Description", typeof(Resources))]
        public ExcelSheetSelector NameList { get; set; } = Resources.Excel_Sample_SheetName;

        [LocalizableScreenName("Excel_Range_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_Range_Description", typeof(Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = Resources.Excel_Sample_Range;
                                                                

        [LocalizableScreenName("Excel_DataTableResult_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_DataTableResult_Description", typeof(Resources))]
        [IsOut(true, true)]
        public DataTable DataTable { get; set; }


        [LocalizableScreenName("ReadRangeInLoop_NumberRowsInOutput_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("ReadRangeInLoop_NumberRowsInOutput_Description", typeof(ActivityRes))]
        [IsRequired(true)]
        public int NumberRowsInOutput { get; set; } = 1;

        [LocalizableScreenName("Excel_ReadHeaders_ScreenName", typeof(Resources))]
        [LocalizableDescription("Excel_ReadHeaders_Description", typeof(Resources))]
        public bool AddHeaders { get; set; } = true;


        [LocalizableScreenName("ReadRangeInLoop_Counter_ScreenName", typeof(ActivityRes))]
        [LocalizableDescription("ReadRangeInLoop_Counter_Description", typeof(ActivityRes))]
        [IsOut(true, true)]
        public int Counter { get; set; }
        #endregion


        #region Loop Methods
        public override void InitializeLoop()
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(Range, nameof(Range));

            interopExcel = ExcelVariable.GetInteropWorkbook();

            // Zero or negative batch sizes are rejected because IncrementIterator advances by this
            // value and would never pass the end row.
            if(NumberRowsInOutput < 1) 
                throw new ArgumentOutOfRangeException(nameof(NumberRowsInOutput), NumberRowsInOutput, ActivityRes.ReadRangeInLoop_Exception_NumberRowsInOutputOutOfRange);

            ExcelRange targetRange;
            // Any failure to parse the Range text is reported as an ArgumentOutOfRangeException
            // naming Range, whatever the original exception was.
            try
            {
                targetRange = new ExcelRange(Range);
            }
            catch(Exception)
            {
                throw new ArgumentOutOfRangeException(nameof(Range), Range, ActivityRes.ReadRangeInLoop_Exception_RangeOutOfRange);
            }

            var sheetExtent = ExcelHelper.GetExcelRange(interopExcel, NameList);

            // Clipping keeps batches inside the sheet's reported area, so CanIterate stops at that
            // area's last row rather than at the requested end.
            _targetReducedRange = targetRange.Intersect(sheetExtent);

            _currentRowIndex = AddHeaders ? _targetReducedRange.StartExcelPoint.Row + 1 : _targetReducedRange.StartExcelPoint.Row;
            if (AddHeaders)
            {
                // Taken only when AddHeaders is true, and passed to ReadRange with every batch.
                _headerRange = _targetReducedRange.GetHeaderRange();
            }

            base.InitializeLoop();
        }
        
        public override void GetDataForIteration()
        {
            var startPoint = new ExcelPoint(_targetReducedRange.StartExcelPoint.Column, _currentRowIndex);
            // Example: with a clipped range A1:C10, AddHeaders true and NumberRowsInOutput 4, the
            // batches cover rows 2-5, then 6-9, then 10-10. Math.Min cuts the last batch at row
            // 10.
            var endRow = Math.Min(_currentRowIndex + NumberRowsInOutput - 1, _targetReducedRange.EndExcelPoint.Row);
            var endPoint = new ExcelPoint(_targetReducedRange.EndExcelPoint.Column, endRow);
            var reducedRange = new ExcelRange(startPoint, endPoint);


            DataTable = ExcelHelper.ReadRange(interopExcel, NameList, reducedRange, _headerRange);

            // Counter is 1 for the first batch, so in the example above it reads 1, 2 and 3.
            _currentCounter += 1;
            Counter = _currentCounter;
        }
        
        public override void IncrementIterator()
        {
            // Moves to the row after the current batch. In the example the index goes 2, 6, 10,
            // 14, and 14 ends the loop.
            _currentRowIndex += NumberRowsInOutput;
        }
        
        public override bool CanIterate()
        {
            return _currentRowIndex <= _targetReducedRange.EndExcelPoint.Row;
        }
        
        /// <summary>
        /// Recomputes the start row as InitializeLoop does and zeroes the batch count, so a rerun
        /// begins with the first batch.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // The range is unset when InitializeLoop failed, and the engine resets the loop then too.
            if (_targetReducedRange != null)
                _currentRowIndex = AddHeaders ? _targetReducedRange.StartExcelPoint.Row + 1 : _targetReducedRange.StartExcelPoint.Row;
            _currentCounter = 0;
        }

        /// <summary>
        /// Builds the default property list once per type through GetOrAdd on _defaultProperties.
        /// Later instances reuse the values captured from the instance that first triggered the
        /// build. Only properties with a public getter and setter are listed.
        /// </summary>
        protected override void ReadProps(Type type)
        {
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                PropertyInfo[] props = t.GetProperties();
                var properties = new List<Property>(props.Length);
                foreach (PropertyInfo propertyInfo in props)
                {
                    if (propertyInfo.CanRead && propertyInfo.CanWrite
                        && propertyInfo.SetMethod.IsPublic && propertyInfo.GetMethod.IsPublic)
                    {
                        if (propertyInfo.Name == nameof(NameList))
                        {
                            // We are setting the SheetName to null because we don't want the properties to be deserialized
                            // afterwards this will be set with the property value
                            properties.Add(new Property(propertyInfo, null));
                        }
                        else
                        {
                            properties.Add(new Property(propertyInfo, propertyInfo.GetValue(this)));
                        }
                    }
                }
                return properties.AsReadOnly();
            });
        }
        #endregion
    }
}
