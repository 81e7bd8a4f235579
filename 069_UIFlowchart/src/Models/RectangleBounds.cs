using System.Numerics;

namespace UI.Flowchart.Models;

/// <summary>
/// Axis-aligned box on the flowchart canvas; edges are inclusive.
/// </summary>
public readonly struct RectangleBounds
{
    public RectangleBounds(float x, float y, float width = 0, float height = 0)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public float X { get; }
    public float Y { get; }
    public float Width { get; }
    public float Height { get; }
    public float Left => X;
    public float Top => Y;
    public float Right => X + Width;
    public float Bottom => Y + Height;
    public Vector2 CenterPoint => new(X + Width / 2, Y + Height / 2);

    public bool IntersectsWith(RectangleBounds other) =>
        other.Left <= Right && other.Right >= Left && other.Top <= Bottom && other.Bottom >= Top;
}
