/*
 * Describes the font settings for a cell: size, typeface, bold, italic and strikeout flags,
 * underline style and text colour. Height, name and colour can be null, and the flags use the
 * tri-state BoolWithUnchange.
 */
using System.Drawing;
using static ExcelCellProperties.XLEnums;

namespace ExcelCellProperties
{
    public class FontExcel
    {
        public double? FontHeight { get; set; }
        public string? FontName { get; set; }
        public BoolWithUnchange IsBold { get; set; }
        public BoolWithUnchange IsItalic { get; set; }
        public BoolWithUnchange IsStrikeout { get; set; }
        public FontUnderlineType Underline { get; set; }

        public Color? TextColor { get; set; }

        public FontExcel() { }

        /// <summary>
        /// Copies each argument unchanged, and null values stay null.
        /// </summary>
        public FontExcel(double? fontHeight, string? fontName, BoolWithUnchange isBold, BoolWithUnchange isItalic,
            BoolWithUnchange isStrikeout, FontUnderlineType underline, Color? textColor)
        {
            FontHeight = fontHeight;
            FontName = fontName;
            IsBold = isBold;
            IsItalic = isItalic;
            IsStrikeout = isStrikeout;
            Underline = underline;
            TextColor = textColor;
        }
    }
}
