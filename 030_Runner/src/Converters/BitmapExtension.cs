/*
 * Turns a byte array into a bitmap as an extension method, and resizes a bitmap to fit a target
 * size while keeping the source aspect ratio.
 */
using System.IO;
using Avalonia;
using Avalonia.Media.Imaging;

namespace Runner.Converters;

public static class BitmapExtension
{
    public static Bitmap ConvertByteArrayToBitmap(this byte[] array)
    {
        return new Bitmap(new MemoryStream(array));
    }
    
    public static Bitmap ResizeBitmap(Bitmap imgToResize, PixelSize newSize)
    {
        PixelSize newPixelSize;

        // Wider images keep the target width and derive the height, while others, squares
        // included, keep the target height; for example, a 200x100 source resized to 50x50 gives
        // 50x25.
        if (imgToResize.Size.Width > imgToResize.Size.Height)
        {
            newPixelSize = new PixelSize(newSize.Width, (int)(newSize.Width / imgToResize.Size.AspectRatio));
        }
        else
        {
            newPixelSize = new PixelSize((int)(newSize.Height * imgToResize.Size.AspectRatio), newSize.Height);
        }
        
        return imgToResize.CreateScaledBitmap(newPixelSize);
    }
}
