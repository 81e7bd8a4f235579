/*
 * Converts a GDI+ Bitmap into a WPF BitmapImage by saving it as PNG to memory and decoding it
 * back.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace System
{
    internal static class BitmapExtensions
    {
        internal static BitmapImage ToWpfBitmap(this Bitmap bitmap)
        {
            using MemoryStream memory = new();

            bitmap.Save(memory, ImageFormat.Png);
            // Rewinds so the decoder reads the PNG from its first byte.
            memory.Position = 0;

            BitmapImage wpfBitmap = new();

            wpfBitmap.BeginInit();
            wpfBitmap.StreamSource = memory;
            // OnLoad decodes fully inside EndInit, so the memory stream can be disposed when the
            // method returns.
            wpfBitmap.CacheOption = BitmapCacheOption.OnLoad;
            wpfBitmap.EndInit();

            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            if (wpfBitmap.CanFreeze)
                wpfBitmap.Freeze();

            return wpfBitmap;
        }
    }
}
