using System.Windows;

namespace UI.Shapes;

/// <summary>
/// The flowchart's geometry helpers (UI.GeometryHelper, on Vector2 and float) for WPF points and
/// doubles.
/// </summary>
internal static class GeometryHelper
{
    internal static Point GetNewPointForShortenedLine(Point point1, Point point2, double lengthToSubtract, bool shortenFromStart) =>
        UI.GeometryHelper.GetNewPointForShortenedLine(point1.ToVector2(), point2.ToVector2(), (float)lengthToSubtract, shortenFromStart).ToWpfPoint();

    internal static double AngleBetween2Lines(Point line1Point1, Point line1Point2, Point line2Point1, Point line2Point2) =>
        UI.GeometryHelper.AngleBetween2Lines(line1Point1.ToVector2(), line1Point2.ToVector2(), line2Point1.ToVector2(), line2Point2.ToVector2());

    internal static double GetTriangleSide(double angle1, double angle2, double sideLengthBetweenAngles) =>
        UI.GeometryHelper.GetTriangleSide((float)angle1, (float)angle2, (float)sideLengthBetweenAngles);

    internal static Point GetCirclePoint(double startAngleAdjustment, double targetAngle, double radiusX, double radiusY, Point center) =>
        UI.GeometryHelper.GetCirclePoint((float)startAngleAdjustment, (float)targetAngle, (float)radiusX, (float)radiusY, center.ToVector2()).ToWpfPoint();

    internal static double ConvertToDegrees(double radians) => UI.GeometryHelper.ConvertToDegrees((float)radians);
}
