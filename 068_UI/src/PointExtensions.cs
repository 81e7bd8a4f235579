/*
 * Converts between a WPF Point, which holds doubles, and a Vector2, which holds floats.
 */
using System.Numerics;
using System.Windows;

namespace UI;

internal static class PointExtensions
{
    internal static Point ToWpfPoint(this Vector2 vector2) => new(vector2.X, vector2.Y);
    /// <summary>
    /// Narrowing to float can lose precision on large or finely fractional coordinates.
    /// </summary>
    internal static Vector2 ToVector2(this Point point) => new((float)point.X, (float)point.Y);
}
