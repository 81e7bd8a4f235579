/*
 * Captures the X11 root window through Xlib. Each call opens the default display and reads the
 * root window's attributes for its bounds. For screenshots it clamps the region to those bounds,
 * fetches the pixels and returns them as PNG bytes inside a Picture.
 */
using Images.Core.Extensions;
using EVVIVIO.X11;
using SixLabors.ImageSharp;
using System.Drawing;
using static EVVIVIO.X11.XLib;
using Rectangle = System.Drawing.Rectangle;

namespace Images.Core;

[System.Runtime.Versioning.SupportedOSPlatform("linux")]
public class X11VirtualScreen : IVirtualScreen
{
    /// <summary>
    /// A null name makes XOpenDisplay use the DISPLAY environment variable.
    /// </summary>
    const string? DefaultDisplayName = null; // default display name

    public Rectangle GetBounds()
    {
        using var displayHandle = XOpenDisplay(DefaultDisplayName);
        var window = XDefaultRootWindow(displayHandle);

        XWindowAttributes attributes = default;
        XGetWindowAttributes(displayHandle, window, ref attributes);

        return new Rectangle(attributes.x, attributes.y, attributes.width, attributes.height);
    }

    public Picture GetScreenshot(Rectangle? region = null)
    {
        using var displayHandle = XOpenDisplay(DefaultDisplayName);
        var window = XDefaultRootWindow(displayHandle);

        XWindowAttributes attributes = default;
        XGetWindowAttributes(displayHandle, window, ref attributes);

        region ??= new Rectangle(0, 0, attributes.width, attributes.height);

        // Example: region (-10, 5, 5000, 100) on a 1920×1080 root gives x 0, y 5, width 1920 and
        // height 100.
        var x = Math.Clamp(region.Value.X, 0, attributes.width);
        var y = Math.Clamp(region.Value.Y, 0, attributes.height);
        var width = Math.Clamp(region.Value.Width, 0, attributes.width - x);
        var height = Math.Clamp(region.Value.Height, 0, attributes.height - y);

        using var imageHandle = XGetImage(displayHandle, window, x, y, (uint)width, (uint)height, XLib.AllPlanes, ImageFormat.ZPixmap);

        try
        {
            if (imageHandle.IsInvalid)
            {
                throw new InvalidOperationException("Image handle is invalid.");
            }

            var stream = new MemoryStream();
            using var imageSharpImage = imageHandle.ToRgb24Image();
            imageSharpImage.SaveAsPng(stream);

            // The picture holds PNG bytes, so its Bitmap is decoded only when requested.
            return new Picture(stream.ToArray());
        }
        finally
        {
            imageHandle?.Dispose();
        }
    }
}
