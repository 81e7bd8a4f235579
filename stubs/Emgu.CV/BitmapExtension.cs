// Stands in for Emgu.CV.BitmapExtension (Emgu.CV.Bitmap is not served): Bitmap -> Image through a PNG in memory.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Versioning;
using Emgu.CV.Structure;
using OpenCvSharp;

namespace Emgu.CV;

[SupportedOSPlatform("windows")]
public static class BitmapExtension
{
    /// <summary>Colour bitmaps become gray for a one-channel <typeparamref name="TColor"/>.</summary>
    public static Image<TColor, TDepth> ToImage<TColor, TDepth>(this Bitmap bitmap)
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var ms = new MemoryStream();
        bitmap.Save(ms, ImageFormat.Png);
        using var decoded = Cv2.ImDecode(ms.ToArray(), default(TColor).Dimension == 1 ? ImreadModes.Grayscale : ImreadModes.Color);
        var mat = new Mat();
        decoded.ConvertTo(mat, Image<TColor, TDepth>.Type);
        return new Image<TColor, TDepth>(mat);
    }
}
