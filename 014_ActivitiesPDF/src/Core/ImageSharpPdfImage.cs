/*
 * Wraps an ImageSharp image so that PDF image data can be loaded and then written out in a chosen
 * format. Load either decodes a complete encoded image or builds an image from raw pixel bytes of
 * known width and height. The raw-pixel path can also resize the image by a scale factor. Save
 * then picks an encoder from FormatImageType and writes to the caller's stream. Each instance owns
 * its wrapped image, and Dispose releases it.
 */
#region

using System.Runtime.InteropServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

#endregion

namespace Activities.PDF.Core;

internal sealed class ImageSharpPdfImage : IPdfImage
{
    private const byte _bitsPerByte = 8;
    private readonly Image _image;

    internal ImageSharpPdfImage(Image image) => _image = image;

    public static ImageSharpPdfImage Load(ReadOnlySpan<byte> byteArray) =>
        new(Image.Load(byteArray));

    public static ImageSharpPdfImage Load(ReadOnlySpan<byte> decodedBytes, int width, int height) =>
        Load(decodedBytes, width, height, 1.000);

    public static ImageSharpPdfImage Load(
        ReadOnlySpan<byte> decodedBytes,
        int width,
        int height,
        double scale
    ) => new(ConvertByteArrayToImage(decodedBytes, width, height, scale));

    /// <summary>
    /// Emf is written with the PNG encoder. Any value outside the listed cases throws before
    /// anything reaches the stream.
    /// </summary>
    public void Save(Stream stream, FormatImageType imageType)
    {
        IImageEncoder encoder = imageType switch
        {
            FormatImageType.bmp => new BmpEncoder(),
            FormatImageType.emf => new PngEncoder(),
            FormatImageType.jpeg => new JpegEncoder(),
            FormatImageType.png => new PngEncoder(),
            FormatImageType.tiff => new TiffEncoder(),
            _ => throw new ArgumentOutOfRangeException(nameof(imageType)),
        };
        _image.Save(stream, encoder);
    }

    public void Dispose() => _image.Dispose();

    private static Image ConvertByteArrayToImage(
        ReadOnlySpan<byte> bytes,
        int width,
        int height,
        double scale
    )
    {
        // The pixel type depends only on the bit depth that PdfHelper reports; any other depth
        // throws InvalidOperationException.
        var depth = PdfHelper.BitsPerPixel(bytes, width, height);

        Image image = depth switch
        {
            1 => Image.LoadPixelData<A8>(bytes, width, height),
            8 => Image.LoadPixelData<L8>(bytes, width, height),
            16 => Image.LoadPixelData<Bgra5551>(bytes, width, height),
            24 => Image.LoadPixelData<Rgb24>(bytes, width, height),
            32 => Image.LoadPixelData<Bgra32>(bytes, width, height),
            64 => Image.LoadPixelData<Rgba64>(bytes, width, height),
            _ => throw new InvalidOperationException("Unknown pixel format " + depth),
        };

        if (scale == 1.000)
        {
            return image;
        }

        // Both sides are multiplied by scale and then rounded, so 200x100 at scale 1.5 becomes
        // 300x150.
        image.Mutate(context =>
        {
            var s = context.GetCurrentSize() * (float)scale;
            context.Resize(Size.Round(s));
        });

        return image;
    }
}
