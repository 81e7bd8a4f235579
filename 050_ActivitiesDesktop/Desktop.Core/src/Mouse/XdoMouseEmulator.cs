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
        => _xdo.Run("mousemove", "--sync", point.X.ToString(CultureInfo.InvariantCulture), point.Y.ToString(CultureInfo.InvariantCulture));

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
