/*
 * Plain data holders for cell borders: a Border carries one edge's weight, style and optional
 * colour, and CellBorders groups four such edges by side, any of which may be left null.
 */
using System.Drawing;

namespace ExcelCellProperties.Borders
{
    public class Border
    {
        public XLEnums.BorderWeight BorderWeight { get; set; }
        public Color? BorderColor { get; set; } // Nullable to indicate no change
        public XLEnums.BorderStyle BorderStyle { get; set; }

        public Border(XLEnums.BorderWeight borderWeight, Color? borderColor, XLEnums.BorderStyle borderStyle)
        {
            BorderWeight = borderWeight;
            BorderColor = borderColor;
            BorderStyle = borderStyle;
        }

        /// <summary>
        /// Leaves the enum properties at their zero values, BorderWeight.None and
        /// BorderStyle.Continuous, and BorderColor null.
        /// </summary>
        public Border()
        {
        }
    }


    public class CellBorders
    {
        public Border? LeftBorder { get; set; }
        public Border? RightBorder { get; set; }
        public Border? TopBorder { get; set; }
        public Border? BottomBorder { get; set; }
        /// <summary>
        /// All four sides stay null until assigned.
        /// </summary>
        public CellBorders()
        {
        }

        public CellBorders(Border leftBorder, Border rightBorder, Border topBorder, Border bottomBorder)

        {
            LeftBorder = leftBorder;
            RightBorder = rightBorder;
            TopBorder = topBorder;
            BottomBorder = bottomBorder;
        }
    }

}
