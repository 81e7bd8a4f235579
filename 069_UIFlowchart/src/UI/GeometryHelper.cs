/*
 * Provides the 2D geometry used to lay out flowchart elements: points on an ellipse, moving a
 * line's endpoint along the line, a triangle side from two angles, and the angle between two
 * lines. All angles in the public API are in degrees and are converted with the two helper methods
 * at the end.
 */
using System.Numerics;

namespace UI;

public static class GeometryHelper
{
    /// <summary>
    /// Angles are in degrees and are measured from the positive X axis toward positive Y. Each
    /// coordinate is rounded to two decimals. For example, an adjustment of -90, a target of 90,
    /// radii 10 and 5 and center (0,0) give an angle of 0 and the point (10, 0).
    /// </summary>
    public static Vector2 GetCirclePoint(float startAngleAdjustment, float targetAngle, float radiusX, float radiusY, Vector2 center)
    {
        targetAngle += startAngleAdjustment;
        var x = MathF.Round((radiusX * MathF.Cos(ConvertToRadians(targetAngle))) + center.X, 2);
        var y = MathF.Round((radiusY * MathF.Sin(ConvertToRadians(targetAngle))) + center.Y, 2);
        return new Vector2(x, y);
    }

    /// <summary>
    /// The result always lies on the line from point1 toward point2. With (0,0) to (10,0) and a
    /// length of 3, shortening from the start gives (3,0), and otherwise gives (7,0). When the
    /// points coincide the direction stays zero, so point1 is returned.
    /// </summary>
    public static Vector2 GetNewPointForShortenedLine(Vector2 point1, Vector2 point2, float lengthToSubtract, bool shortenFromStart)
    {
        // Vector representing the line
        var direction = point2 - point1;

        // Normalize the vector
        var magnitude = MathF.Sqrt(direction.X * direction.X + direction.Y * direction.Y);

        if (magnitude > 0)
        {
            direction.X /= magnitude;
            direction.Y /= magnitude;
        }

        // Calculate the new point
        if (shortenFromStart)
        {
            direction.X *= lengthToSubtract;
            direction.Y *= lengthToSubtract;
        }
        else
        {
            direction.X *= magnitude - lengthToSubtract;
            direction.Y *= magnitude - lengthToSubtract;
        }

        var newX = point1.X + direction.X;
        var newY = point1.Y + direction.Y;

        // Creating the new point
        return new Vector2(newX, newY);
    }

    /// <summary>
    /// This applies the law of sines with degrees. The given side lies between angle1 and angle2,
    /// so it is opposite the third angle, and the result is the side opposite angle1. For example,
    /// 60, 60 and 10 give 10.
    /// </summary>
    public static float GetTriangleSide(float angle1, float angle2, float sideLengthBetweenAngles)
    {
        var angle3 = 180 - (angle1 + angle2);
        return sideLengthBetweenAngles / MathF.Sin(ConvertToRadians(angle3)) * MathF.Sin(ConvertToRadians(angle1));
    }

    /// <summary>
    /// Each Atan2 gives the direction from the second point to the first. Their difference in
    /// degrees is then shifted by 180 in one direction or the other depending on its sign.
    /// </summary>
    public static float AngleBetween2Lines(Vector2 line1Point1, Vector2 line1Point2, Vector2 line2Point1, Vector2 line2Point2)
    {
        var angle1 = MathF.Atan2(line1Point1.Y - line1Point2.Y, line1Point1.X - line1Point2.X);
        var angle2 = MathF.Atan2(line2Point1.Y - line2Point2.Y, line2Point1.X - line2Point2.X);
        var angle = ConvertToDegrees(angle1 - angle2);
        return angle < 0 ? angle + 180 : angle - 180;
    }

    public static float ConvertToRadians(float angle)
    {
        return (MathF.PI / 180) * angle;
    }

    public static float ConvertToDegrees(float radians)
    {
        return 180 / MathF.PI * radians;
    }
}
