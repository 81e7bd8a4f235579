/*
 * Windows screen source: bounds come from ScreenHelper, and a missing region captures the entire
 * virtual screen.
 */
using Images.Core.Helpers;
using System.Drawing;

namespace Images.Core;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class WindowsVirtualScreen : IVirtualScreen
{
    public Rectangle GetBounds()
        => ScreenHelper.VirtualScreen;

    public Picture GetScreenshot(Rectangle? region = null)
    {
        region ??= ScreenHelper.VirtualScreen;
        return new Picture(PictureOperations.GetBitmapFromScreenRegion(region.Value));
    }
}
