// Stands in for FlaUI.Core.Input (Mouse, MouseButton, Wait): the pointer of the X session, through xdotool
// (Desktop.Core's IXdo from Splat). On Windows the real FlaUI package drives user32 instead.
using System.Drawing;
using System.Globalization;
using Desktop.Core.Services;
using FlaUI.Core.AutomationElements;
using Splat;

namespace FlaUI.Core.Input;

public enum MouseButton
{
    Left,
    Middle,
    Right
}

public static class Mouse
{
    /// <summary>
    /// The speed of <see cref="MoveTo(int, int)"/>.
    /// </summary>
    public static double MovePixelsPerMillisecond { get; set; } = 0.5;

    private static IXdo Xdo => Locator.Current.GetService<IXdo>()
        ?? throw new InvalidOperationException($"Service of type {typeof(IXdo)} is not registered.");

    private static string Text(int value) => value.ToString(CultureInfo.InvariantCulture);

    // X buttons: 1 left, 2 middle, 3 right.
    private static string Number(MouseButton button) => button switch { MouseButton.Middle => "2", MouseButton.Right => "3", _ => "1" };

    public static Point Position
    {
        get
        {
            // "X=10\nY=20\nSCREEN=0\nWINDOW=..."
            var values = Xdo.Run("getmouselocation", "--shell").Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('=')).Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => pair[1]);
            return new Point(int.Parse(values["X"], CultureInfo.InvariantCulture), int.Parse(values["Y"], CultureInfo.InvariantCulture));
        }
        set
        {
            // mousemove --sync waits for the pointer to move, so it never ends at the point where the pointer is.
            if (value != Position)
                Xdo.Run("mousemove", "--sync", Text(value.X), Text(value.Y));
        }
    }

    /// <summary>
    /// Moves in small steps at <see cref="MovePixelsPerMillisecond"/>.
    /// </summary>
    public static void MoveTo(int x, int y)
    {
        var start = Position;
        var distance = Math.Sqrt(Math.Pow(x - start.X, 2) + Math.Pow(y - start.Y, 2));
        var steps = Math.Max(1, (int)(distance / MovePixelsPerMillisecond / 10));
        for (var i = 1; i <= steps; i++)
        {
            Position = new Point(start.X + (x - start.X) * i / steps, start.Y + (y - start.Y) * i / steps);
            Thread.Sleep(10);
        }
    }

    public static void Down(MouseButton button = MouseButton.Left) => Xdo.Run("mousedown", Number(button));

    public static void Up(MouseButton button = MouseButton.Left) => Xdo.Run("mouseup", Number(button));

    public static void Click(MouseButton button = MouseButton.Left) => Xdo.Run("click", Number(button));

    public static void Click(Point point, MouseButton button = MouseButton.Left)
    {
        Position = point;
        Click(button);
    }

    public static void LeftClick(Point point) => Click(point, MouseButton.Left);

    public static void RightClick(Point point) => Click(point, MouseButton.Right);

    public static void DoubleClick(Point point, MouseButton button = MouseButton.Left)
    {
        Position = point;
        Xdo.Run("click", "--repeat", "2", Number(button));
    }

    public static void LeftDoubleClick(Point point) => DoubleClick(point, MouseButton.Left);

    public static void Drag(Point startingPoint, Point endingPoint, MouseButton button = MouseButton.Left)
    {
        Position = startingPoint;
        Down(button);
        MoveTo(endingPoint.X, endingPoint.Y);
        Up(button);
    }
}

public static class Wait
{
    /// <summary>
    /// There is no message loop to wait for here: the element answers at once.
    /// </summary>
    public static bool UntilResponsive(AutomationElement element) => true;
}
