/*
 * Draws one spreadsheet cell on a WPF Canvas as a background rectangle, four edge lines and an
 * optional wrapped text block, all placed at the cell's Left/Top offsets. The model constructor
 * copies position, size, text, font size, per-edge border styles and order from an Excel cell
 * model. It replaces the shared default thickness only when the model's thickness is marked
 * non-default. Draw adds the fill first, then the edges, then the text, so on the canvas later
 * children paint over earlier ones. Each edge's brush and stroke width come from its border style
 * combined with the current Thickness object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using XLEnums = NPOI.SS.UserModel;
using ExcelCellModel = VALVINOR.Core.Excel.ExcelCellModel;

namespace Studio.Views.ProjectScreen.Tools.ExcelRangeSelector
{
    public class ExcelSelectorCell
    {
        public const int DefaultCellWidth = 64;
        public const int DefaultCellHeight = 24;
        /// <summary>
        /// Initial fill of every cell's rectangle; SetBackgroundColor replaces it per cell.
        /// </summary>
        private static readonly SolidColorBrush _cellFillColor = Brushes.Transparent;
        private static readonly SolidColorBrush _borderColor = Brushes.LightGray;
        
        //inner stroke when applied style
        private const int MediumBorderSize = 3;
        /// <summary>
        /// Subtracted from the cell size to cap the text block, e.g. a 64 by 24 cell gives MaxWidth
        /// 59 and MaxHeight 19.
        /// </summary>
        private const int PaddingTextBlock = 5;
        /// <summary>
        /// Horizontal edges are stretched this far past both sides, e.g. Left 100 and width 64 give
        /// a top line from 98.75 to 165.25, so they reach beyond the x positions of the vertical
        /// edges.
        /// </summary>
        private const float WidthOffset = 1.25f;
        
        /// <summary>
        /// One static instance is shared by every cell that never calls SetThickness; with
        /// IsDefault true and Stroke 1, all four sides read 1.
        /// </summary>
        private static readonly ExcelSelectorCellThickness _defaultThickness = new() { Stroke = 1, Brush = _borderColor };
        

        #region Cell external information about thickness and border styles

        private XLEnums.BorderStyle BorderLeft { get; init; }
        private XLEnums.BorderStyle BorderTop { get; init; }
        private XLEnums.BorderStyle BorderRight { get; init; }
        private XLEnums.BorderStyle BorderBottom { get; init; }

        public int Order { get; set; }
        /// <summary>
        /// Supplies the side widths and the two brushes used by the Get...Brush and Get...Thickness
        /// helpers.
        /// </summary>
        private ExcelSelectorCellThickness Thickness { get; set; } = _defaultThickness;
        private SolidColorBrush DefaultBorderColor { get; set; } = _borderColor;

        #endregion

        /// <summary>
        /// Built once in the constructor; every Draw call adds this same instance to the canvas.
        /// </summary>
        public Rectangle Rectangle { get; private set; }

        public int Width { get; init; }
        public int Height { get; init; }
        public int Column { get; init; }
        public int Row { get; init; }
        public int Left { get; init; }
        public int Top { get; init; }
        public string Text { get; set; }
        public int FontSize { get; set; }

        /// <summary>
        /// The rectangle gets StrokeThickness 0, so its own outline is invisible and the visible
        /// edges come only from the lines in DrawBorders; Top and Left are applied only when drawn.
        /// </summary>
        public ExcelSelectorCell(int column, int row, int width, int height, int top, int left)
        {
            Rectangle = new Rectangle
            {
                Width = width,
                Height = height,
                Stroke = DefaultBorderColor,
                StrokeThickness = 0,
                Fill = _cellFillColor,
            };
            
            Column = column;
            Row = row;
            Width = width;
            Height = height;
            Top = top;
            Left = left;
        }

        /// <summary>
        /// Chains to the coordinate constructor for geometry, then fills in content and styling
        /// from the model.
        /// </summary>
        public ExcelSelectorCell(ExcelCellModel excelCellModel) : this(
            excelCellModel.ColumnIndex, 
            excelCellModel.RowIndex,
            excelCellModel.Width, 
            excelCellModel.Height,
            excelCellModel.Top,
            excelCellModel.Left)
        {
            Text = excelCellModel.Text;
            FontSize = excelCellModel.FontSize;
            // The numeric border values are cast straight to NPOI's BorderStyle (024 reads the sheet with NPOI), so the
            // model must use the same numbering.
            BorderLeft = (XLEnums.BorderStyle)excelCellModel.BorderLeft;
            BorderRight = (XLEnums.BorderStyle)excelCellModel.BorderRight;
            BorderTop = (XLEnums.BorderStyle)excelCellModel.BorderTop;
            BorderBottom = (XLEnums.BorderStyle)excelCellModel.BorderBottom;
            Order = excelCellModel.Order;
            
            // With a default model thickness the shared instance stays in place; otherwise a new
            // one is built whose Brush and BorderBrush keep their class defaults and whose Stroke
            // is ignored because IsDefault is false.
            if (!excelCellModel.ExcelCellThickness.IsDefault)
            {
                SetThickness(new ExcelSelectorCellThickness()
                {
                    IsDefault = false,
                    Top = excelCellModel.ExcelCellThickness.Top,
                    Bottom = excelCellModel.ExcelCellThickness.Bottom,
                    Left = excelCellModel.ExcelCellThickness.Left,
                    Right = excelCellModel.ExcelCellThickness.Right,
                });
            }
        }

        /// <summary>
        /// Stores the reference itself, so the next Draw reads whatever values that object holds at
        /// that time.
        /// </summary>
        public void SetThickness(ExcelSelectorCellThickness thickness)
        {
            Thickness = thickness;
        }

        /// <summary>
        /// Changes the fill of the rectangle that may already be on a canvas, so the new colour
        /// shows without drawing again.
        /// </summary>
        public void SetBackgroundColor(SolidColorBrush color)
        {
            Rectangle.Fill = color;
        }

        /// <summary>
        /// The order sets the stacking: the fill goes beneath the edges, and the text goes on top
        /// of both.
        /// </summary>
        public void Draw(Canvas canvas)
        {
            DrawDefault(canvas);
            DrawBorders(canvas);
            DrawText(canvas);
        }

        private void DrawText(Canvas canvas)
        {
            // Null or empty text adds no TextBlock at all.
            if (string.IsNullOrEmpty(Text)) return;
            
            // The margin equals MediumBorderSize, keeping the text off the widest edge stroke.
            var textBlock = new TextBlock
            {
                Text = Text,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = FontSize,
                MaxWidth = Width - PaddingTextBlock,
                MaxHeight = Height - PaddingTextBlock,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(MediumBorderSize),
                Foreground = Brushes.Black
            };

            Canvas.SetLeft(textBlock, Left);
            Canvas.SetTop(textBlock, Top);

            canvas.Children.Add(textBlock);
        }

        private void DrawDefault(Canvas canvas)
        {
            Canvas.SetLeft(Rectangle, Left);
            Canvas.SetTop(Rectangle, Top);
            canvas.Children.Add(Rectangle);
        }

        /// <summary>
        /// New Line objects are created and added on each call, so each edge is a separate canvas
        /// child.
        /// </summary>
        private void DrawBorders(Canvas canvas)
        {
            var topLine = new Line
            {
                X1 = Left - WidthOffset,
                Y1 = Top,
                X2 = Left + Rectangle.Width + WidthOffset,
                Y2 = Top,
                Stroke = GetTopBrush(),
                StrokeThickness = GetTopThickness()
            };
            canvas.Children.Add(topLine);
            
            var bottomLine = new Line
            {
                X1 = Left - WidthOffset,
                Y1 = Top + Rectangle.Height,
                X2 = Left + Rectangle.Width + WidthOffset,
                Y2 = Top + Rectangle.Height,
                Stroke = GetBottomBrush(),
                StrokeThickness = GetBottomThickness()
            };
            canvas.Children.Add(bottomLine);
            
            var leftLine = new Line
            {
                X1 = Left,
                Y1 = Top,
                X2 = Left,
                Y2 = Top + Rectangle.Height,
                Stroke = GetLeftBrush(),
                StrokeThickness = GetLeftThickness()
            };
            canvas.Children.Add(leftLine);
            
            var rightLine = new Line
            {
                X1 = Left + Rectangle.Width,
                Y1 = Top,
                X2 = Left + Rectangle.Width,
                Y2 = Top + Rectangle.Height,
                Stroke = GetRightBrush(),
                StrokeThickness = GetRightThickness()
            };
            canvas.Children.Add(rightLine);
        }
        
        /// <summary>
        /// Any style other than None uses BorderBrush (black by default); None uses the light grid
        /// Brush, and the other three sides follow the same rule.
        /// </summary>
        private SolidColorBrush GetTopBrush()
        {
            if (BorderTop != XLEnums.BorderStyle.None)
            {
                return Thickness.BorderBrush;
            }

            return Thickness.Brush;
        }

        private SolidColorBrush GetLeftBrush()
        {
            if (BorderLeft != XLEnums.BorderStyle.None)
            {
                return Thickness.BorderBrush;
            }

            return Thickness.Brush;
        }

        private SolidColorBrush GetRightBrush()
        {
            if (BorderRight != XLEnums.BorderStyle.None)
            {
                return Thickness.BorderBrush;
            }

            return Thickness.Brush;
        }
        
        private SolidColorBrush GetBottomBrush()
        {
            if (BorderBottom != XLEnums.BorderStyle.None)
            {
                return Thickness.BorderBrush;
            }

            return Thickness.Brush;
        }

        /// <summary>
        /// None and Thin use the Thickness side value (1 with the default); every other style, e.g.
        /// Thick, returns 3, and the other three sides follow the same rule.
        /// </summary>
        private int GetTopThickness()
        {
            if (BorderTop == XLEnums.BorderStyle.None || BorderTop == XLEnums.BorderStyle.Thin)
            {
                return Thickness.Top;
            }

            return MediumBorderSize;
        }

        private int GetLeftThickness()
        {
            if (BorderLeft == XLEnums.BorderStyle.None || BorderLeft == XLEnums.BorderStyle.Thin)
            {
                return Thickness.Left;
            }

            return MediumBorderSize;
        }

        private int GetRightThickness()
        {
            if (BorderRight == XLEnums.BorderStyle.None || BorderRight == XLEnums.BorderStyle.Thin)
            {
                return Thickness.Right;
            }

            return MediumBorderSize;
        }
        
        private int GetBottomThickness()
        {
            if (BorderBottom == XLEnums.BorderStyle.None || BorderBottom == XLEnums.BorderStyle.Thin)
            {
                return Thickness.Bottom;
            }

            return MediumBorderSize;
        }
    }
}
