/*
 * Scales a point by a factor and rounds each coordinate with Convert.ToInt32, which rounds halves
 * to even: (3, 5) scaled by 0.5 gives (2, 2).
 */
using System;
using System.Drawing;

namespace Activities.Desktop.Core.Java
{
    internal static class PointExtensions
    {
        internal static Point Scale(this Point point, double scale) =>new(Convert.ToInt32(point.X * scale), Convert.ToInt32(point.Y * scale));
    }
}
