using System.Drawing;
using System.Globalization;
using Activities.Desktop.Core;
using Desktop.Core.Services;

namespace Desktop.Core.Mouse;

/// <summary>
/// The mouse of an X session, through xdotool.
/// </summary>
public sealed class XdoMouseEmulator : IMouseEmulator
{
    private readonly IXdo _xdo;

    public XdoMouseEmulator(IXdo xdo) => _xdo = xdo;

    public void MoveCursorTo(Point point)
    {
        var x = point.X.ToString(CultureInfo.InvariantCulture);
        var y = point.Y.ToString(CultureInfo.InvariantCulture);
        // mousemove --sync waits for the pointer to move, so it never ends at the point where the pointer is
        // ("X=10\nY=20\nSCREEN=0\n...").
        if (!_xdo.Run("getmouselocation", "--shell").StartsWith($"X={x}\nY={y}\n", StringComparison.Ordinal))
            _xdo.Run("mousemove", "--sync", x, y);
    }

    /// <summary>
    /// X buttons: 1 left, 2 middle, 3 right.
    /// </summary>
    public void Click(MouseClickType clickType)
    {
        switch (clickType)
        {
            case MouseClickType.LeftClick: _xdo.Run("click", "1"); break;
            case MouseClickType.MiddleClick: _xdo.Run("click", "2"); break;
            case MouseClickType.RightClick: _xdo.Run("click", "3"); break;
            case MouseClickType.DoubleClick: _xdo.Run("click", "--repeat", "2", "1"); break;
            case MouseClickType.MouseDown: _xdo.Run("mousedown", "1"); break;
            case MouseClickType.MouseUp: _xdo.Run("mouseup", "1"); break;
            default: throw new ArgumentOutOfRangeException(nameof(clickType), clickType, null);
        }
    }
}
