// Stands in for FlaUI.Core.Capturing: screenshots of the X session through Images.Core's IVirtualScreen (Splat).
using System.Drawing;
using System.Drawing.Imaging;
using FlaUI.Core.AutomationElements;
using Images.Core;
using Splat;

namespace FlaUI.Core.Capturing;

public static class Capture
{
    public static CaptureImage Screen() => Rectangle(null);

    public static CaptureImage Element(AutomationElement element) => Rectangle(element.BoundingRectangle);

    private static CaptureImage Rectangle(Rectangle? bounds)
    {
        var screen = Locator.Current.GetService<IVirtualScreen>()
            ?? throw new InvalidOperationException($"Service of type {typeof(IVirtualScreen)} is not registered.");
        using var picture = screen.GetScreenshot(bounds);
        var bitmap = picture.RawImageData is { } bytes ? new Bitmap(new MemoryStream(bytes)) : new Bitmap(picture.Bitmap);
        return new CaptureImage(bitmap, bounds ?? screen.GetBounds());
    }
}

public class CaptureImage : IDisposable
{
    public CaptureImage(Bitmap bitmap, Rectangle desktopBounds)
    {
        Bitmap = bitmap;
        DesktopBounds = desktopBounds;
    }

    public Bitmap Bitmap { get; }

    public Rectangle DesktopBounds { get; }

    /// <summary>
    /// Saves in the format the extension names (png, jpg, bmp, gif, tif); any other as png.
    /// </summary>
    public void ToFile(string filePath)
    {
        var format = Path.GetExtension(filePath).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => ImageFormat.Jpeg,
            ".bmp" => ImageFormat.Bmp,
            ".gif" => ImageFormat.Gif,
            ".tif" or ".tiff" => ImageFormat.Tiff,
            _ => ImageFormat.Png
        };
        Bitmap.Save(filePath, format);
    }

    public void Dispose() => Bitmap.Dispose();
}
