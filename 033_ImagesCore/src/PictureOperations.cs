using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Images.Core.Entities;
using Images.Core.Enums;
using Images.Core.Helpers;
using System.Drawing;
using System.Drawing.Imaging;

namespace Images.Core;

/// <summary>
/// Screen capture and template search; every entry point here needs GDI+ and so runs only on
/// Windows.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public static class PictureOperations
{
    /// <summary>
    /// Создаёт изображение всех экранов.
    /// </summary>
    public static Picture GetAllScreens() 
        => CreateFromScreenRegion(ScreenHelper.VirtualScreen);

    /// <summary>
    /// Снимок указанного экрана.
    /// </summary>
    /// <inheritdoc cref="CreateFromFile(string)"/>
    public static Picture CreateFromScreenRegion(Rectangle region)
        => new(GetBitmapFromScreenRegion(region));

    /// <summary>
    /// Загружает файл по указанному пути.
    /// </summary>
    public static Picture CreateFromFile(string filePath)
        => new(ReadBitmatFromFile(filePath));

    /// <summary>
    /// Ищет первое вхождение <paramref name="target"/> на всех экранах.
    /// </summary>
    /// <param name="accuracy">Точность соответствия.</param>
    /// <returns><see cref="Rectangle.Empty"/>, если объект не найден.</returns>
    /// <inheritdoc cref="Find(Picture, Picture, double, bool)"/>
    public static Rectangle FindFirstOnActualScreen(Picture target, double accuracy, bool fragmentedSearch = false)
    {
        Rectangle foundRect;
        using (Picture screensPict = GetAllScreens())
        {
            foundRect = screensPict.Find(target, accuracy, fragmentedSearch);
        }

        // An empty result is returned as is, so it is not shifted into a nonzero position.
        if (foundRect.IsEmpty)
        {
            return Rectangle.Empty;
        }

        // Matches come back in capture coordinates starting at 0,0; adding the virtual screen
        // origin turns them into desktop coordinates, for example a match at (10, 20) on a desktop
        // starting at (-1920, 0) becomes (-1910, 20).
        Rectangle screensRect = ScreenHelper.VirtualScreen;
        foundRect.X += screensRect.X;
        foundRect.Y += screensRect.Y;

        return foundRect;
    }

    /// <summary>
    /// Ищет первые вхождения <paramref name="target"/> на всех экранах.
    /// </summary>
    /// <param name="accuracy">Точность соответствия.</param>
    /// <returns><see cref="List{Rectangle}.Count"/> = 0, если объект не найден.</returns>
    /// <inheritdoc cref="FindAll(Picture, Picture, double, bool)"/>
    public static List<Rectangle> FindAllOnActualScreen(Picture target, double accuracy, bool fragmentedSearch = false)
    {
        List<Rectangle> foundRectList;
        using (Picture screensPict = GetAllScreens())
        {
            foundRectList = screensPict.FindAll(target, accuracy, fragmentedSearch);
        }

        if (foundRectList.Count == 0)
        {
            return [];
        }

        Rectangle screensRect = ScreenHelper.VirtualScreen;
        // Rectangle is a struct, so the lambda changes its own copy and returns it.
        foundRectList = foundRectList.ConvertAll(r => { r.X += screensRect.X; r.Y += screensRect.Y; return r; });
        return foundRectList;
    }


    /// <summary>
    /// Сделать снимок области экрана. Для этого снимка можно указать <paramref name="inflateSize"/> раздутость и
    /// цвет <paramref name="inflateColor"/> раздутости, а также вернуть видимую(clip) часть в эту
    /// область <paramref name="clipRegion"/>.
    /// </summary>
    /// <returns>
    /// Объект <see cref="Picture"/>.
    /// </returns>
    /// <param name="screenRegion">Область экрана.</param>
    /// <param name="inflateSize">Раздутость экрана.</param>
    /// <param name="inflateColor">Цвет раздутости.</param>
    /// <param name="clipRegion">Область экрана к которой это изображение обрезано (или действительной видимой области в необрезанном изображении)</param>
    public static Picture CreateFromScreen(Rectangle screenRegion, Size inflateSize, Color inflateColor, out Rectangle clipRegion)
    {
        // With no inflation the capture is exactly the requested region and clipRegion equals it.
        if (inflateSize.IsEmpty)
        {
            clipRegion = screenRegion;
            return CreateFromScreenRegion(screenRegion);
        }

        // The capture grows by inflateSize on every side, for example 100x50 inflated by (10, 5)
        // becomes 120x60.
        Picture screenshot = CreateFromScreenRegion(Rectangle.Inflate(screenRegion, inflateSize.Width, inflateSize.Height));
        using (Graphics graphics = Graphics.FromImage(screenshot.Bitmap))
        {
            Rectangle imageBmpRegion = Rectangle.FromLTRB(0, 0, screenshot.Bitmap.Width, screenshot.Bitmap.Height);
            // clipRegion is in bitmap coordinates, not screen coordinates: the inner area left
            // after removing the border, for example (10, 5, 100, 50).
            clipRegion = Rectangle.Inflate(imageBmpRegion, -inflateSize.Width, -inflateSize.Height);
            using (Region excludeRegion = new(imageBmpRegion))
            {
                excludeRegion.Exclude(clipRegion);
                using (SolidBrush inflateBrush = new(inflateColor))
                {
                    // Only the added border is painted over, leaving the captured original region
                    // untouched.
                    graphics.FillRegion(inflateBrush, excludeRegion);
                }
            }
        }

        return screenshot;
    }

    /// <summary>
    /// Создаёт экземпляр <see cref="Bitmap"/> из указанной области экрана. 
    /// </summary>
    public static Bitmap GetBitmapFromScreenRegion(this Rectangle region)
    {
        // 24bpp matches the BGR conversion in PictureHelper and keeps alpha out of the capture.
        Bitmap bitmap = new Bitmap(region.Width, region.Height, PixelFormat.Format24bppRgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.CopyFromScreen(region.Location, Point.Empty, bitmap.Size, CopyPixelOperation.SourceCopy);
        }
        return bitmap;
    }

    public static byte[] ConvertBitmapToBytes(Bitmap bitmap)
    {
        using (MemoryStream ms = new())
        {
            // JPEG encoding is lossy, so these bytes do not round-trip exactly to the bitmap's
            // pixels.
            bitmap.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }
    }

    public static string ConvertBitmapToBase64(this Bitmap bitmap)
    {
        var bytes = ConvertBitmapToBytes(bitmap);
        return Convert.ToBase64String(bytes);
    }

    /// <param name="source">Исходный <see cref="Picture"/>.</param>
    /// <param name="target">Искомый <see cref="Picture"/>.</param>
    /// <inheritdoc cref="Find(Picture, Picture, double, bool)" />
    public static List<Rectangle> FindAll(this Picture source, Picture target, double accuracy, bool fragmentedSearch = false)
    {
        try
        {
            using (PictureHelper helper = new(source.Bitmap))
            {
                // Returns at most 127 matches and also tries other scales if the direct match
                // fails.
                return helper.FindAll(target.Bitmap, accuracy, 127, true, true, fragmentedSearch).ToList();
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    /// <summary>
    /// Ищет первое вхождение <paramref name="target"/> в <paramref name="source"/>, при <paramref name="fragmentedSearch"/> 
    /// поиск ведётся по фрагментам исходного изображения.
    /// </summary>
    /// <param name="source">Исходный <see cref="Picture"/>.</param>
    /// <param name="target">Искомый <see cref="Picture"/>.</param>
    /// <param name="accuracy">Точность соответствия.</param>
    /// <param name="fragmentedSearch">Ищет первое вхождение фрагментированно.</param>
    /// <returns><see cref="Rectangle.Empty"/>, если объект не найден.</returns>
    public static Rectangle Find(this Picture source, Picture target, double accuracy, bool fragmentedSearch = false)
    {
        try
        {
            using (PictureHelper helper = new(source.Bitmap))
            {
                // Find skips the scaled search pass, so it looks only at the original size and the
                // optional downscaled attempts.
                return helper.Find(target.Bitmap, accuracy, true, fragmentedSearch);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    /// <param name="imageScale">Scale, in percent, at which the image is read.</param>
    public static List<BarcodeScannerResult> FindAllBarcodes(this Picture source, BarcodeFormat formats, bool autoRotate, int imageScale = 100)
    {
        try
        {
            // A picture made from bytes has no bitmap until they are decoded.
            using Bitmap? decoded = source.RawImageData is { } bytes ? new Bitmap(new MemoryStream(bytes)) : null;
            using (PictureHelper helper = new(decoded ?? source.Bitmap))
            {
                // The helper's grayscale copy goes unused here; the barcode reader reads the
                // original bitmap, copied at imageScale.
                return helper.FindAllBarcodes(decoded ?? source.Bitmap, formats, autoRotate, imageScale);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    #region Methods (Private)

    private static Bitmap ReadBitmatFromFile(string filePath)
    {
        using (FileStream stream = new(filePath, FileMode.Open, FileAccess.Read))
        {
            using (Image image = Image.FromStream(stream))
            {
                // Copying into a new Bitmap lets the stream be closed, which GDI+ would otherwise
                // need kept open for the image's lifetime.
                return new Bitmap(image);
            }
        }
    }

    #endregion
}
