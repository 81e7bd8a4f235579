/*
 * Builds Avalonia bitmaps from raw encoded image bytes held in memory, or from an asset URI opened
 * through the Avalonia asset loader.
 */
using System.IO;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Runner.Converters;

public static class BitmapConverter
{
    public static Bitmap ConvertByteArrayToBitmap(byte[] array)
    {
        return new Bitmap(new MemoryStream(array));
    }
    
    public static Bitmap ConvertStringToBitmap(string imageSource)
    {
        return new Bitmap(AssetLoader.Open(new Uri(imageSource)));
    }
}
