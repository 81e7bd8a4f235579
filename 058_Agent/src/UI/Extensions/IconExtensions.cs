using System;
using System.Drawing;

namespace Agent.UI.Extensions
{
    public static class IconExtensions
    {
        private static Icon _runningIcon;
        private static Icon _connectingAndReconnectingIcon;
        private static Icon _connectedIcon;
        private static Icon _disconnectedIcon;
        public static Color Green => Color.FromArgb(red: 6, green: 175, blue: 43);

        public static Icon GetRunningIcon(this Icon icon)
        {
            // Each marked icon is built once from the first icon passed in and cached; later calls
            // ignore their argument.
            return _runningIcon ??= CreateIcon(icon, Shape.Triangle, Green);
        }

        public static Icon GetConnectingAndReconnectingIcon(this Icon icon)
        {
            return _connectingAndReconnectingIcon ??= CreateIcon(icon, Shape.Circle, Color.Orange);
        }

        public static Icon GetConnectedIcon(this Icon icon)
        {
            return _connectedIcon ??= CreateIcon(icon, Shape.Circle, Green);
        }

        public static Icon GetDisconnectedIcon(this Icon icon)
        {
            return _disconnectedIcon ??= CreateIcon(icon, Shape.Circle, Color.Red);
        }

        /// <summary>
        /// The source icon is cloned and drawn on as a bitmap copy, so the caller's icon is never
        /// changed.
        /// </summary>
        private static Icon CreateIcon(Icon icon, Shape shape, Color color)
        {
            using (var iconCopy = (Icon)icon.Clone())
            {
                using (var bmp = iconCopy.ToBitmap())
                {
                    switch (shape)
                    {
                        case Shape.Triangle: DrawTraengular(bmp, color); break;
                        case Shape.Circle: DrawCircle(bmp, color); break;
                        default: throw new ArgumentOutOfRangeException(paramName: nameof(shape));
                    }
                    // The returned icon wraps a native handle from GetHicon while the bitmap and
                    // clone are disposed here.
                    return Icon.FromHandle(handle: bmp.GetHicon());
                }
            }
        }

        /// <summary>
        /// Draws a right-pointing wedge in the lower-right quarter: each column starts one pixel
        /// lower and is two pixels shorter.
        /// </summary>
        private static void DrawTraengular(Bitmap bmp, Color color)
        {
            var triagleWidth = bmp.Width / 4;
            // Integer division happens before scaling, so a 32-pixel icon gives 16 * 0.8 = 12.8,
            // rounded to 13.
            var triagleheight = Convert.ToInt32(Math.Round(bmp.Height / 2 * 0.8));
            var triagleXStartPosition = bmp.Width / 2 + bmp.Width / 4 - 1;
            var triagleYStartPosition = bmp.Height / 2 + 1;

            // For a 32-pixel icon this is 8 columns from x 23, the height shrinking 13, 11, 9 and
            // so on to -1, which draws nothing.
            for (var row = 0; row < triagleWidth; row++)
            {
                for (var i = triagleheight; i > 0; i--)
                {
                    bmp.SetPixel(x: triagleXStartPosition + row, y: triagleYStartPosition + i, color);
                }

                triagleYStartPosition++;
                triagleheight -= 2;
            }
        }

        private static void DrawCircle(Bitmap bmp, Color color)
        {
            // For a 32-pixel icon the size is 13 + 1 = 14 and the position 16 + 3 - 2 = 17, so the
            // circle covers 17..30 in the lower-right corner.
            var circleSize = Convert.ToInt32(Math.Round(bmp.Height / 2 * 0.8)) + 1;
            var circlePosition = bmp.Height / 2 + Convert.ToInt32(Math.Floor(bmp.Height / 2.0) * 0.2) - 2;

            using (var graph = Graphics.FromImage(bmp))
            {
                using (var brush = new SolidBrush(color))
                {
                    graph.FillEllipse(brush, circlePosition, circlePosition, circleSize, circleSize);
                }
            }
        }
    }
}
