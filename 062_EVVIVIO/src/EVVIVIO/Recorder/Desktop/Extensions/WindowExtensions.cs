using Avalonia;
using Avalonia.Controls;

namespace EVVIVIO.Recorder.Desktop.Extensions;

public enum ScreenCorner
{
    TopLeft,
    TopRight
}

public static class WindowExtensions
{
    /// <summary>
    /// Where the window's top-left goes to sit in that corner of the working area of its screen;
    /// null when no screen is known.
    /// </summary>
    public static PixelPoint? GetScreenCornerPosition(this Window window, ScreenCorner corner)
    {
        var screen = window.Screens.ScreenFromWindow(window) ?? window.Screens.Primary;
        if (screen is null)
            return null;

        var area = screen.WorkingArea;
        var width = (int)Math.Ceiling(window.Bounds.Width * screen.Scaling);
        return corner == ScreenCorner.TopLeft
            ? area.TopLeft
            : new PixelPoint(area.Right - width, area.Y);
    }
}
