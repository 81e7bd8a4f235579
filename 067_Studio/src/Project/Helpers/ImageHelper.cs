/*
 * Builds WPF bitmaps from a byte array or a URI. Each overload rejects null input, opens an init
 * block, sets one source and then shares EndInitAndFreeze. That step decodes the image and freezes
 * it when it can, so the result can be used across threads.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Studio.Project.Helpers
{
    internal static class ImageHelper
    {
        internal static BitmapImage Create(byte[] imageData)
        {
            if (imageData == null)
            {
                throw new ArgumentNullException(nameof(imageData));
            }
            BitmapImage image = CreateAndBeginInit();
            // The source has to be set between BeginInit and EndInit, which is why the helpers
            // split the init work around it.
            image.StreamSource = new MemoryStream(imageData);
            return EndInitAndFreeze(image);
        }

        internal static BitmapImage Create(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            BitmapImage image = CreateAndBeginInit();
            image.UriSource = uri;
            return EndInitAndFreeze(image);
        }

        private static BitmapImage CreateAndBeginInit()
        {
            BitmapImage res = new BitmapImage();
            res.BeginInit();
            return res;
        }

        /// <summary>
        /// EndInit does the decoding. Any failure there returns null rather than throwing, so
        /// callers must check for null.
        /// </summary>
        private static BitmapImage EndInitAndFreeze(BitmapImage bitmapImage)
        {
            try
            {
                bitmapImage.EndInit();
                if (bitmapImage.CanFreeze)
                {
                    bitmapImage.Freeze();
                }
                return bitmapImage;
            }
            catch
            {
                return null;
            }
        }
    }
}
