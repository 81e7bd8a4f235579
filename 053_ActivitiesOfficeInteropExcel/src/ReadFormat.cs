/*
 * Reads formatting from an Excel workbook through interop in one of two modes picked by the option
 * ID. Mode 0 returns the style of a single cell in CellStyles, and mode 1 returns a dictionary of
 * styles for a range in CellsStyles. The Options attributes tie Cell and CellStyles to mode 0 and
 * Range and CellsStyles to mode 1, while the sheet comes from the inherited NameList.
 */
using ExcelCellPropRes = ExcelCellProperties.Properties.Resources;
using InteropRes = Activities.Office.InteropExcel.Properties.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using VALVINOR;
using VALVINOR.Core.Attributes;
using ExcelCellProperties;
using VALVINOR.Core.CustomProperty;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName("Excel_ReadFormat_ScreenName", typeof(ExcelCellPropRes))]
    [LocalizableDescription("Excel_ReadFormat_Description", typeof(ExcelCellPropRes))]
    [Image(typeof(ReadFormat), "Activities.Office.InteropExcel.Icons.read_format.svg")]
    [LocalizableOptionList(typeof(ExcelCellPropRes), "Excel_ReadFormat_Option0", "Excel_ReadFormat_Option1")]
    [LocalizableOptionsDescriptions(typeof(ExcelCellPropRes), "Excel_ReadFormat_OptionDescription0", "Excel_ReadFormat_OptionDescription1")]
    [PathIndex(60, 30, 30)]
    public class ReadFormat : Abstracts.ExcelWithList
    {
        #region Properties

        [LocalizableScreenName("Excel_Cell_ScreenName", typeof(ExcelCellPropRes))]
        [LocalizableDescription("Excel_Cell_Description", typeof(ExcelCellPropRes))]
        [IsRequired(true)]
        [Options(0)]
        public ExcelCellSelector Cell { get; set; } = ExcelCellPropRes.Excel_Sample_Cell;


        [LocalizableScreenName("Excel_CellProperties_ScreenName", typeof(ExcelCellPropRes))]
        [LocalizableDescription("Excel_ReadCellProperties_Description", typeof(ExcelCellPropRes))]
        [IsOut(true)]
        [Options(0)]
        public CellProperties CellStyles { get; set; }
                                                                

        [LocalizableScreenName("Excel_Range_ScreenName", typeof(ExcelCellPropRes))]
        [LocalizableDescription("Excel_Range_Description", typeof(ExcelCellPropRes))]
        [Options(1)]
        [IsRequired(true)]
        public ExcelCellRangeSelector Range { get; set; } = ExcelCellPropRes.Excel_Sample_Range;
                                                                

        [LocalizableScreenName("Excel_CellsStyles_ScreenName", typeof(ExcelCellPropRes))]
        [LocalizableDescription("Excel_CellsStyles_Description", typeof(ExcelCellPropRes))]
        [IsOut(true)]
        [Options(1)]
        public Dictionary<string, CellProperties> CellsStyles { get; set; }

        #endregion


        #region Methods
        /// <summary>
        /// Cell and Range are both checked for null whatever the mode, so a mode-0 run still fails
        /// if Range is null. An option ID other than 0 or 1, including null, passes the checks and
        /// then sets no output.
        /// </summary>
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));
            PropertyException.ThrowIfNull(Cell, nameof(Cell));
            PropertyException.ThrowIfNull(Range, nameof(Range));

            if (optionID == 0)
            {
                // A colon marks a range address such as "A1:B2", which mode 0 refuses so that only
                // one cell's style is read.
                if (Cell.ToString().Contains(':'))
                {
                    throw new ArgumentException(ExcelCellPropRes.Excel_ReadFormat_ErrorCellNotRange);
                }

                CellStyles = ExcelHelper.GetCellStyle(ExcelVariable.GetInteropWorkbook(), NameList, Cell);
            }
            else if (optionID == 1)
            {
                // Only CellsStyles is written here, so CellStyles keeps whatever value it had
                // before.
                CellsStyles = ExcelHelper.GetCellsRangeStyle(ExcelVariable.GetInteropWorkbook(), NameList, Range);
            }
        }

        /// <summary>
        /// Gives the display text for the chosen mode, and an empty string for any other option ID,
        /// including null.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID switch
            {
                0 => InteropRes.ReadFormat_Representation_Option0,
                1 => InteropRes.ReadFormat_Representation_Option1,
                _ => string.Empty,
            };
        }

        #endregion
    }
}
