/*
 * Holds the formatting settings for a cell: alignment, wrapping, rotation, indent, number format,
 * font, fill colour and borders. The tri-state BoolWithUnchange flags can be turned into plain
 * bools and back with the two static helpers.
 */
#nullable enable
using System.Drawing;
using ExcelCellProperties.Borders;
using static ExcelCellProperties.XLEnums;

namespace ExcelCellProperties
{
    public class CellProperties
    {
        public BoolWithUnchange ShrinkToFit { get; set; }
        public BoolWithUnchange IsLocked { get; set; }
        public XLEnums.HorizontalAlignment HorizontalAlignment { get; set; }
        public BoolWithUnchange WrapText { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public short? Rotation { get; set; }
        public short? Indention { get; set; }
        public string? NumberFormat { get; set; }
        public XLEnums.NumberFormat NumberFormatEnum { get; set; }
        public FontExcel? FontExcel { get; set; }

        public Color? ForegroundColor { get; set; }

        /// <summary>
        /// Starts as an empty CellBorders, so code that uses the parameterless constructor can read
        /// borders without a null check.
        /// </summary>
        public CellBorders CellBorders { get; set; } = new CellBorders();

        public CellProperties() { }
        /// <summary>
        /// Copies every argument as given, and cellBorders replaces the default instance.
        /// </summary>
        public CellProperties(BoolWithUnchange shrinkToFit, BoolWithUnchange isLocked, XLEnums.HorizontalAlignment alignment, 
            BoolWithUnchange wrapText, VerticalAlignment verticalAlignment, 
            short? rotation, short? indention, string? numberFormat, XLEnums.NumberFormat numberFormatEnum, FontExcel? fontExcel, Color? foreGrounColorRgb, 
            CellBorders cellBorders)
        {
            ShrinkToFit = shrinkToFit;
            IsLocked = isLocked;
            HorizontalAlignment = alignment;
            WrapText = wrapText;
            VerticalAlignment = verticalAlignment;
            Rotation = rotation;
            Indention = indention;
            NumberFormat = numberFormat;
            NumberFormatEnum = numberFormatEnum;
            FontExcel = fontExcel;
            ForegroundColor = foreGrounColorRgb;
            CellBorders = cellBorders;
        }

        /// <summary>
        /// Only BoolWithUnchange.True gives true. False, and any other member of the enum, gives
        /// false, so the third state is lost.
        /// </summary>
        public static bool ConvertToBool(BoolWithUnchange boolWithUnchange)
        {
            if (boolWithUnchange == BoolWithUnchange.True)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Never returns a third state, so a round trip through ConvertToBool keeps only True and
        /// False.
        /// </summary>
        public static BoolWithUnchange ConvertFromBool(bool boolean)
        {
            if (boolean)
            {
                return BoolWithUnchange.True;
            }

            return BoolWithUnchange.False;
        }
    }
}
