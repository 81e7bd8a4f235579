using System.Text.RegularExpressions;
using Activities.OpenOffice.Calc.Properties;

namespace Activities.OpenOffice.Calc.Converters
{
    /// <summary>
    /// Turns A1-style cell names ("B3") and ranges ("A1:C4") into 1-based row and column numbers.
    /// </summary>
    public static partial class R1C1Converter
    {
        public static void ToR1C1(string cellName, out int row, out int column)
        {
            var match = CellNameRegex().Match(cellName?.Trim() ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException(Resources.RangeNotFound_Exception, nameof(cellName));
            }

            // Column letters are a base-26 number: A = 1, Z = 26, AA = 27.
            column = 0;
            foreach (var letter in match.Groups[1].Value.ToUpperInvariant())
            {
                column = column * 26 + (letter - 'A' + 1);
            }

            row = int.Parse(match.Groups[2].Value);
            if (row == 0)
            {
                throw new ArgumentException(Resources.RangeNotFound_Exception, nameof(cellName));
            }
        }

        /// <summary>
        /// The corners may be given in any order; the result is the upper-left and lower-right
        /// corner. A single cell name gives a one-cell range.
        /// </summary>
        public static void ToR1C1Range(string range, out int upperRow, out int upperColumn, out int lowerRow, out int lowerColumn)
        {
            var parts = (range ?? string.Empty).Split(':');
            if (parts.Length > 2)
            {
                throw new ArgumentException(Resources.RangeNotFound_Exception, nameof(range));
            }

            ToR1C1(parts[0], out var row1, out var column1);
            ToR1C1(parts[^1], out var row2, out var column2);

            upperRow = Math.Min(row1, row2);
            upperColumn = Math.Min(column1, column2);
            lowerRow = Math.Max(row1, row2);
            lowerColumn = Math.Max(column1, column2);
        }

        [GeneratedRegex("^\\$?([A-Za-z]+)\\$?([0-9]+)$")]
        private static partial Regex CellNameRegex();
    }
}
