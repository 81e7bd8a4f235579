using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Activities.PDF.Core
{
    [SupportedOSPlatform("windows")]
    internal sealed class SystemDrawingPdfImage : IPdfImage
    {
        private readonly Image _image;
        internal SystemDrawingPdfImage(Image image)
        {
            _image = image;
        }

        public static SystemDrawingPdfImage Load(byte[] byteArray)
        {
            return new SystemDrawingPdfImage(new Bitmap(new MemoryStream(byteArray)));
        }

        public static SystemDrawingPdfImage Load(byte[] byteArray, int width, int height, int bits)
        {
            var pixelFormat = GetPixelFormat(bits);
            byteArray = byteArray.Reverse().ToArray();

            return new SystemDrawingPdfImage(CreateBitmap(
                byteArray,
                width,
                height,
                bits,
                pixelFormat
            ));
            
        }

        public static SystemDrawingPdfImage Load(byte[] byteArray, int width, int height)
        {
            var bm = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var bmd = bm.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            var length = (int)Math.Min(byteArray.Length, (long)Math.Abs(bmd.Stride) * bmd.Height);
            Marshal.Copy(byteArray, 0, bmd.Scan0, length);

            bm.UnlockBits(bmd);

            return new SystemDrawingPdfImage(bm);
        }

        private static PixelFormat GetPixelFormat(int bits)
        {
            return bits switch
            {
                1 => PixelFormat.Format1bppIndexed,
                8 => PixelFormat.Format8bppIndexed,
                16 => PixelFormat.Format16bppArgb1555,
                24 => PixelFormat.Format24bppRgb,
                32 => PixelFormat.Format32bppArgb,
                64 => PixelFormat.Format64bppArgb,
                _ => throw new Exception("Unknown pixel format " + bits)
            };
        }

        private static Bitmap CreateBitmap(byte[] decodedBytes, int width, int height, int bits, PixelFormat pixelFormat)
        {
            var result = new Bitmap(width, height, pixelFormat);

            var bitmapData = result.LockBits(
                new Rectangle(0, 0, result.Width, result.Height),
                ImageLockMode.WriteOnly,
                result.PixelFormat);
            var elementsInRow = (int)Math.Ceiling(width * (bits / 8d));
            for (var line = 0; line < height; ++line)
            {
                var rowOffsetInNewBytes = line * elementsInRow;
                var rowOffsetInBitmapData = line * bitmapData.Stride;
                Marshal.Copy(
                    decodedBytes,
                    rowOffsetInNewBytes,
                    new IntPtr(bitmapData.Scan0.ToInt64() + rowOffsetInBitmapData),
                    elementsInRow);
            }

            result.UnlockBits(bitmapData);

            result.RotateFlip(RotateFlipType.Rotate180FlipNone);

            return result;
        }

        public void Save(Stream stream, FormatImageType imageType)
        {
            var imageFormat = imageType switch
            {
                FormatImageType.bmp => ImageFormat.Bmp,
                FormatImageType.emf => ImageFormat.Emf,
                FormatImageType.jpeg => ImageFormat.Jpeg,
                FormatImageType.png => ImageFormat.Png,
                FormatImageType.tiff => ImageFormat.Tiff,
                _ => throw new ArgumentOutOfRangeException(nameof(imageType)),
            };

            _image.Save(stream, imageFormat);
        }

        public void Dispose()
        {
            _image.Dispose();
        }
    }
}
