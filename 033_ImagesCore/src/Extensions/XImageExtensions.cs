using System.Numerics;
using System.Runtime.InteropServices;
using EVVIVIO.X11;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Images.Core.Extensions;

public static class XImageExtensions
{
    private const int MSBFirst = 1;

    /// <summary>
    /// Copies a ZPixmap <see cref="XImage"/> of 8 to 32 whole-byte bits per pixel into an RGB image, taking
    /// each channel through the image's colour masks.
    /// </summary>
    public static Image<Rgb24> ToRgb24Image(this XImageHandle handle)
    {
        var image = Marshal.PtrToStructure<XImage>(handle.DangerousGetHandle());
        int bytesPerPixel = image.bits_per_pixel / 8;
        if (image.bits_per_pixel % 8 != 0 || bytesPerPixel is < 1 or > 4)
        {
            throw new NotSupportedException($"{image.bits_per_pixel} bits per pixel.");
        }

        var data = new byte[image.bytes_per_line * image.height];
        Marshal.Copy(image.data, data, 0, data.Length);

        var rgb = new byte[image.width * image.height * 3];
        int o = 0;
        for (int row = 0; row < image.height; row++)
        {
            for (int col = 0; col < image.width; col++)
            {
                int p = row * image.bytes_per_line + (col + image.xoffset) * bytesPerPixel;
                ulong pixel = 0;
                for (int b = 0; b < bytesPerPixel; b++)
                {
                    int shift = image.byte_order == MSBFirst ? (bytesPerPixel - 1 - b) * 8 : b * 8;
                    pixel |= (ulong)data[p + b] << shift;
                }

                rgb[o++] = Channel(pixel, image.red_mask);
                rgb[o++] = Channel(pixel, image.green_mask);
                rgb[o++] = Channel(pixel, image.blue_mask);
            }
        }

        return Image.LoadPixelData<Rgb24>(rgb, image.width, image.height);
    }

    /// <summary>The masked bits of <paramref name="pixel"/>, scaled to 0..255.</summary>
    private static byte Channel(ulong pixel, nuint mask)
    {
        if (mask == 0)
        {
            return 0;
        }

        int shift = BitOperations.TrailingZeroCount((ulong)mask);
        ulong max = (ulong)mask >> shift;
        return (byte)(((pixel & mask) >> shift) * 255 / max);
    }
}
