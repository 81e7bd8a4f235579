/*
 * Represents a rectangular block of cells from a start point to an end point. Text such as "A1:C5"
 * is parsed, blank text or "*" means the whole sheet, and a missing part leaves that edge open.
 * Ranges can be intersected or reduced to their first row.
 */
using System;

namespace ExcelCellProperties
{
    public class ExcelRange
    {
        public ExcelPoint StartExcelPoint { get; }
        public ExcelPoint EndExcelPoint { get; }

        public ExcelRange(string rangeString)
        {
            if (rangeString == null)
                throw new ArgumentNullException(nameof(rangeString));

            // Blank text or "*" gives a start of column 1, row 1 and an end of int.MaxValue in
            // both coordinates.
            if (string.IsNullOrWhiteSpace(rangeString) || rangeString.Trim() == "*")
            {
                StartExcelPoint = new ExcelPoint("", true);
                EndExcelPoint = new ExcelPoint("", false);
                return;
            }

            // Only "start:end" text is accepted. Text with more than one colon, or with none,
            // throws.
            if (rangeString.Contains(':'))
            {
                string[] splittedRange = rangeString.Split(':');
                if (splittedRange.Length != 2)
                    throw new System.ArgumentException(nameof(rangeString));
                StartExcelPoint = new ExcelPoint(splittedRange[0], true);
                EndExcelPoint = new ExcelPoint(splittedRange[1], false);
            }
            else
                throw new ArgumentNullException(nameof(rangeString));
        }

        public ExcelRange(ExcelPoint startExcelPoint, ExcelPoint endExcelPoint)
        {
            StartExcelPoint = startExcelPoint ?? throw new ArgumentNullException(nameof(startExcelPoint));
            EndExcelPoint = endExcelPoint ?? throw new ArgumentNullException(nameof(endExcelPoint));
        }

        /// <summary>
        /// Takes the larger start and the smaller end in each coordinate. A1:C5 with B2:D9 gives
        /// B2:C5. Because the ExcelPoint constructor needs values of at least 1, each coordinate
        /// must be 1 or more.
        /// </summary>
        public ExcelRange Intersect(ExcelRange anotherRange)
        {
            if (anotherRange == null)
                throw new ArgumentNullException(nameof(anotherRange));
            var minCombinedStart = new ExcelPoint(Math.Max(StartExcelPoint.Column, anotherRange.StartExcelPoint.Column),
                                            Math.Max(StartExcelPoint.Row, anotherRange.StartExcelPoint.Row));
            var maxCombinedEnd = new ExcelPoint(Math.Min(EndExcelPoint.Column, anotherRange.EndExcelPoint.Column),
                                            Math.Min(EndExcelPoint.Row, anotherRange.EndExcelPoint.Row));
            return new ExcelRange(minCombinedStart, maxCombinedEnd);
        }

        /// <summary>
        /// Keeps the start row only: B2:D9 becomes B2:D2.
        /// </summary>
        public ExcelRange GetHeaderRange()
        {
            var newEndExcelPoint = new ExcelPoint(EndExcelPoint.Column, StartExcelPoint.Row);
            return new ExcelRange(StartExcelPoint, newEndExcelPoint);
        }

        public override string ToString()
        {
            return $"{StartExcelPoint}:{EndExcelPoint}";
        }
    }
}
