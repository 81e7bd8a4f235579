/*
 * Loop activity that reads a rectangular part of a worksheet in blocks of NumberRowsInOutput rows
 * and publishes each block as DataTable together with a one-based Counter. InitializeLoop checks
 * the inputs, clips Range to the sheet's used area and sets the first data row. After that,
 * GetDataForIteration reads the block that starts at _currentRowIndex, IncrementIterator moves
 * that row forward by the block size, and CanIterate reports whether the row is still inside the
 * clipped range. With AddHeaders, the start row is skipped and the header range names the columns
 * of every block. Reset rewinds the row and the counter.
 */
using Activities.Office.OpenXMLExcel.Helpers;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Core.Exceptions;
using ExcelCellProperties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using VALVINOR.Enums;

namespace Activities.Office.OpenXMLExcel
{
    [LocalizablePath("OpenXMLExcelActivityBase_Path", typeof(Properties.Resources))]
    [Image(typeof(ReadRangeInLoop), "Activities.Office.OpenXMLExcel.Icons.ExcelXMLIcon.png")]
    [LocalizableScreenName("ReadRangeInLoop_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("ReadRangeInLoop_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("ReadRangeInLoop_Representation", typeof(Properties.Resources))]
    [PathIndex(new int[] { 60, 20, 41 })]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsClassic, PlatformCompatibilityTypes.WindowsModern)]
    public class ReadRangeInLoop : LoopActivity
    {
        // Range clipped to the sheet's used cells; every block takes its columns and its last row
        // from it.
        private ExcelRange _targetReducedRange;
        // Assigned only when AddHeaders is true; while it is null, blocks get column-letter names.
        private ExcelRange _headerRange;
        // First sheet row of the next block to read.
        private int _currentRowIndex;
        // Number of blocks read so far, copied to Counter after each read.
        private int _currentCounter;

        #region Properties

        #region Input
        [LocalizableScreenName("PathToFile_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PathToFile_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.Excel, true)]
        [IsRequired(true)]
        public string PathToFile { get; set; }

        [LocalizableScreenName("NameList_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("NameList_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public ExcelSheetSelector NameList { get; set; } = OpenXMLExcel.Properties.Resources.ReadRangeInLoop_SheetName_Value;
        
        [LocalizableScreenName("ReadRangeInLoop_Range_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ReadRangeInLoop_Range_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = ExcelHelper.DefaultRange;

        // Rows per block; InitializeLoop rejects values below 1.
        [LocalizableScreenName("ReadRangeInLoop_NumberRowsInOutput_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ReadRangeInLoop_NumberRowsInOutput_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public int NumberRowsInOutput { get; set; } = 1;
        
        // When true, the start row of the clipped range is not read as data, and the column names
        // come from the header range.
        [LocalizableScreenName("ReadRangeInLoop_AddHeaders_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ReadRangeInLoop_AddHeaders_Description", typeof(Properties.Resources))]
        public bool AddHeaders { get; set; } = true;

        #endregion Input

        #region Output
        [LocalizableScreenName("ReadRangeInLoop_DataTable_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ReadRangeInLoop_DataTable_Description", typeof(Properties.Resources))]
        [IsOut(true, true)]
        public DataTable DataTable { get; set; }

        [LocalizableScreenName("ReadRangeInLoop_Counter_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ReadRangeInLoop_Counter_Description", typeof(Properties.Resources))]
        [IsOut(true, true)]
        public int Counter { get; set; }
        #endregion Output

        #endregion Properties

        #region Constructors

        #endregion

        #region Methods

        public override void InitializeLoop()
        {
            if (NumberRowsInOutput < 1)
                throw new ArgumentOutOfRangeException(
                    nameof(NumberRowsInOutput),
                    NumberRowsInOutput,
                    OpenXMLExcel.Properties.Resources.ReadRangeInLoop_Exception_NumberRowsInOutputOutOfRange);

            ExcelRange targetRange;

            // Any failure to parse Range is reported as an ArgumentOutOfRangeException that
            // carries the Range value.
            try
            {
                targetRange = new ExcelRange(Range);
            }
            catch (Exception)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(Range),
                    Range,
                    OpenXMLExcel.Properties.Resources.ReadRangeInLoop_Exception_RangeOutOfRange);
            }

            // Reads the used area of the sheet; this opens the file and throws if the sheet
            // doesn't exist.
            var rangeSheet = ExcelHelper.GetExcelRangeXML(PathToFile, NameList);
            
            //set the live range to the intersection of the defined Range and Sheet range
            _targetReducedRange = targetRange.Intersect(rangeSheet);

            // Data starts one row below the range start when that row holds headers, so for a
            // clipped range A1:C10 with AddHeaders, reading begins at row 2.
            _currentRowIndex = AddHeaders ? _targetReducedRange.StartExcelPoint.Row + 1 : _targetReducedRange.StartExcelPoint.Row;

            if(AddHeaders)
                _headerRange = _targetReducedRange.GetHeaderRange();

            base.InitializeLoop();
        }

        public override void GetDataForIteration()
        {
            
            ExcelPoint currentStartPoint = new ExcelPoint(_targetReducedRange.StartExcelPoint.Column,_currentRowIndex);
            // The block end is clamped to the range's last row: with rows 2 to 10 and 4 rows per
            // block, the blocks cover rows 2–5, 6–9 and then only row 10.
            var targetEndRow = Math.Min(_currentRowIndex + NumberRowsInOutput - 1, _targetReducedRange.EndExcelPoint.Row);
            ExcelPoint currentEndPoint = new ExcelPoint(_targetReducedRange.EndExcelPoint.Column, targetEndRow);

            //Because our targetReduced range guarantees that ExcelrangeStart is on top and left of ExcelRangeEnd, we can safely asume we don't need shuffle
            ExcelRange currentRange = new ExcelRange(currentStartPoint, currentEndPoint);

            // The file is opened again for every block, so each DataTable shows the file as it is
            // on disk at that moment.
            DataTable = ExcelHelper.ReadRangeXML(PathToFile, NameList, currentRange, _headerRange);
            _currentCounter++;
            Counter = _currentCounter;
        }

        public override void IncrementIterator()
        {
            // Advances by a full block even when the last block was clamped shorter.
            _currentRowIndex += NumberRowsInOutput;
        }

        public override bool CanIterate()
        {
            // In the example, the row goes 2, 6, 10, 14; at 14 it passes row 10, so iteration
            // stops after three blocks with Counter values 1, 2 and 3.
            return _currentRowIndex <= _targetReducedRange.EndExcelPoint.Row;
        }

        public override void Reset()
        {
            base.Reset();

            // Must match the start row computed in InitializeLoop, or a restarted loop would skip
            // the first block or reread the header row.
            // The range is unset when InitializeLoop failed, and the engine resets the loop then too.
            if (_targetReducedRange != null)
                _currentRowIndex = AddHeaders ? _targetReducedRange.StartExcelPoint.Row + 1 : _targetReducedRange.StartExcelPoint.Row;
            // After a restart, the next block publishes Counter 1 again.
            _currentCounter = 0;
        }

        #endregion Methods


        protected override void ReadProps(Type type)
        {
            // Same cached property listing as in AppendRange: it is built once per type from the
            // first instance that asks, with NameList's default recorded as null.
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                var declaredProperties = t.GetProperties();
                var props = new List<Property>(declaredProperties.Length);
                foreach (var declaredProperty in declaredProperties)
                {
                    if (declaredProperty.CanRead && declaredProperty.CanWrite && declaredProperty.SetMethod.IsPublic && declaredProperty.GetMethod.IsPublic)
                    {
                        if (declaredProperty.Name == nameof(NameList))
                            props.Add(new Property(declaredProperty, null));
                        else
                            props.Add(new Property(declaredProperty, declaredProperty.GetValue(this)));
                    }
                }

                return props.AsReadOnly();
            });
        }
    }
}
