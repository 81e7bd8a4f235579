/*
 * Wraps a System.Drawing Image as an IPdfImage on Windows and builds that image from PDF data in
 * three ways: decoding a complete encoded file, rebuilding a bitmap from raw samples of a given
 * bit depth, and copying raw 24-bit rows. The depth-aware path reverses the whole buffer and then
 * rotates the finished bitmap 180 degrees, and together these restore the original pixel order.
 * The wrapper owns the Image: Save encodes it to a chosen format and Dispose releases it.
 */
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
            // Reversing the buffer reverses pixel order and also turns each 3-byte RGB sample into
            // BGR, the byte order GDI+ uses for 24bpp; the RotateFlip in CreateBitmap puts the
            // pixels back in order.
            byteArray = byteArray.Reverse().ToArray();
            // At 1 bit per pixel eight pixels share a byte, so reversing the bytes alone leaves
            // them in the wrong order inside each byte; mirroring each byte's bits completes the
            // reversal, so 0b00000001 becomes 0b10000000.
            if (bits == 1)
            {
                for (var i = 0; i < byteArray.Length; i++)
                {
                    int b = byteArray[i];
                    var r = 0;
                    for (var k = 0; k < 8; k++)
                    {
                        r = (r << 1) | (b & 1);
                        b >>= 1;
                    }
                    byteArray[i] = (byte)r;
                }
            }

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

            // Source rows are packed at width*3 bytes, but bitmap rows are Stride bytes padded to
            // a multiple of four, so each row is copied on its own; width 5 gives 15 source bytes
            // copied into a 16-byte stride.
            var rowLength = width * 3;
            for (var line = 0; line < height; ++line)
            {
                var offset = line * rowLength;
                // A short buffer copies a partial last row and stops; rows past the data keep the
                // new bitmap's initial contents.
                var length = Math.Min(rowLength, byteArray.Length - offset);
                if (length <= 0)
                {
                    break;
                }
                Marshal.Copy(byteArray, offset, new IntPtr(bmd.Scan0.ToInt64() + (long)line * bmd.Stride), length);
            }

            bm.UnlockBits(bmd);

            return new SystemDrawingPdfImage(bm);
        }

        private static PixelFormat GetPixelFormat(int bits)
        {
            // Any depth not listed throws, which fails the whole Load call.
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
            if (pixelFormat == PixelFormat.Format8bppIndexed)
            {
                // 8-bit samples are gray levels, but a new indexed bitmap starts with a halftone palette.
                var palette = result.Palette;
                for (var i = 0; i < palette.Entries.Length; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                result.Palette = palette;
            }

            var bitmapData = result.LockBits(
                new Rectangle(0, 0, result.Width, result.Height),
                ImageLockMode.WriteOnly,
                result.PixelFormat);
            // Bytes per source row, rounded up for depths below one byte: width 10 at 1 bit gives
            // ceil(1.25) = 2, and width 10 at 24 bits gives 30.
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

            // The buffer reversal in Load reversed both the row order and the pixels within each
            // row, and the 180-degree rotation undoes both.
            result.RotateFlip(RotateFlipType.Rotate180FlipNone);

            return result;
        }

        /// <summary>
        /// Only the five listed formats are accepted; any other value throws
        /// ArgumentOutOfRangeException before anything is written.
        /// </summary>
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
