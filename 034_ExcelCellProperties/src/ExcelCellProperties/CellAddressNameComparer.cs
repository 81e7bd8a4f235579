/*
 * Orders cell address strings such as "AA1". The first run of non-digits is compared by length and
 * then alphabetically, so "B2" sorts before "AA1". If the letters match, the first run of digits
 * is compared as a number, so "A9" sorts before "A10".
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ExcelCellProperties
{
    public class CellAddressNameComparer : IComparer<string?>
    {
        static readonly Regex _text = new(@"\D+", RegexOptions.Compiled);
        static readonly Regex _number = new(@"\d+", RegexOptions.Compiled);
        public int Compare(string? x, string? y)
        {
            var xText = _text.Match(x!).Value;
            var yText = _text.Match(y!).Value;
            if (xText != yText)
            {
                if (xText.Length != yText.Length)
                    return xText.Length.CompareTo(yText.Length);
                return xText.CompareTo(yText);
            }
            var xNum = Convert.ToInt32(_number.Match(x!).Value);
            var yNum = Convert.ToInt32(_number.Match(y!).Value);
            return xNum.CompareTo(yNum);
        }
    }
}
