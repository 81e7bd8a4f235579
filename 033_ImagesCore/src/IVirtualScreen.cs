using System.Drawing;

namespace Images.Core;

/// <summary>
/// The desktop made of all screens.
/// </summary>
public interface IVirtualScreen
{
    Rectangle GetBounds();

    /// <summary>
    /// A snapshot of <paramref name="region"/>, or of the whole desktop when it is null.
    /// </summary>
    Picture GetScreenshot(Rectangle? region = null);
}
