/*
 * Parses and prints one spreadsheet cell position, such as "C7", as a 1-based column and row. A
 * part missing from the text takes a neutral value, which lets a partial address mark an open edge
 * of a range. Column letters turn into numbers in base 26 with digits 1 to 26, and ToString
 * reverses this.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExcelCellProperties
{
    public class ExcelPoint
    {
        public int Row { get; }
        public int Column { get; }
        private const int _englishAlphabetLettersCount = 26;

        public ExcelPoint(string pointString, bool isStartPointInRange)
        {
            if (pointString == null)
                throw new ArgumentNullException(nameof(pointString));

            // A missing part takes a neutral value: 1 for a start point and int.MaxValue for an
            // end point. For example, "C" as an end point gives Column 3 and Row int.MaxValue.
            int neutralValue = isStartPointInRange ? 1 : int.MaxValue;

            // Letters are taken from anywhere in the string, so "a1b" gives "AB". The check below
            // throws when letters are present but none is in A to Z.
            var letterPart = new string(pointString.Where(char.IsLetter).ToArray()).ToUpper();
            bool containsEnglishLetter = Regex.IsMatch(letterPart, "[a-z]", RegexOptions.IgnoreCase);
            if (!string.IsNullOrEmpty(letterPart) && !containsEnglishLetter)
                throw new ArgumentOutOfRangeException(nameof(pointString), pointString, "Only English letters are allowed");

            if (!string.IsNullOrWhiteSpace(letterPart))
                Column = GetExcelColumnIndex(letterPart);
            else
                Column = neutralValue;

            // Digits are also taken from anywhere in the string. int.Parse throws
            // OverflowException if they go past the int range.
            var numberPart = new string(pointString.Where(char.IsDigit).ToArray());
            if (!string.IsNullOrWhiteSpace(numberPart))
                Row = int.Parse(numberPart);
            else
                Row = neutralValue;
        }

        /// <summary>
        /// Unlike the string constructor, this one rejects values below 1.
        /// </summary>
        public ExcelPoint(int column, int row)
        {
            if (row < 1)
                throw new ArgumentOutOfRangeException(nameof(row), row, "Must be greater than zero");

            if (column < 1)
                throw new ArgumentOutOfRangeException(nameof(column), column, "Must be greater than zero");

            Row = row;
            Column = column;
        }

        private static string GetExcelColumnName(int columnNumber)
        {
            string columnName = String.Empty;

            while (columnNumber > 0)
            {
                // Subtracting 1 first maps 1 to 26 onto 'A' to 'Z'. For 28, modulo is 1 ('B') and
                // the next value is (28-1)/26 = 1, which gives 'A', so the result is "AB".
                int modulo = (columnNumber - 1) % _englishAlphabetLettersCount;

                // 65 is ASCII for 'A'
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;

                columnNumber = (columnNumber - modulo) / _englishAlphabetLettersCount;
            }

            return columnName;
        }

        /// <summary>
        /// Use math in order to understand Microsoft Excel Column number 
        /// from letter from A to ZZZ
        /// </summary>
        private static int GetExcelColumnIndex(string colAdress)
        {
            int[] digits = new int[colAdress.Length];
            for (int i = 0; i < colAdress.Length; ++i)
            {
                // Subtracting 64 maps the upper-case letters 'A' to 'Z' onto 1 to 26, which is why
                // the letters were upper-cased first.
                digits[i] = Convert.ToInt32(colAdress[i]) - 64;
            }
            int mul = 1; 
            int res = 0;
            // Reads the digits from the right, each worth 26 times the one after it. "AB" gives
            // 2*1 + 1*26 = 28.
            for (int pos = digits.Length - 1; pos >= 0; --pos)
            {
                res += digits[pos] * mul;
                mul *= _englishAlphabetLettersCount;
            }
            return res;
        }

        public override string ToString()
        {
            return $"{GetExcelColumnName(Column)}{Row}";
        }
    }
}
