using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Images.Core;
using Images.Core.Enums;
using ZXing;
using ZXing.Common;
using Xunit;
using BarcodeFormat = Images.Core.Enums.BarcodeFormat;

namespace ImagesCore.Tests;

public class PictureOperationsTests
{
    /// <summary>Noise, so that only the drawn picture matches.</summary>
    private static Bitmap Noise(int width, int height)
    {
        var random = new Random(1);
        var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
        return bitmap;
    }

    private static Bitmap Target()
    {
        var bitmap = new Bitmap(40, 30, PixelFormat.Format24bppRgb);
        using var g = Graphics.FromImage(bitmap);
        g.Clear(Color.White);
        g.FillRectangle(Brushes.Red, 4, 4, 14, 10);
        g.FillEllipse(Brushes.Blue, 20, 8, 16, 18);
        g.DrawLine(Pens.Black, 0, 29, 39, 0);
        return bitmap;
    }

    [Fact]
    public void FindAll_FindsEveryCopyOfThePicture()
    {
        var source = Noise(320, 200);
        using (var g = Graphics.FromImage(source))
        using (var target = Target())
        {
            g.DrawImage(target, 30, 20);
            g.DrawImage(target, 200, 130);
        }

        using var sourcePicture = new Picture(source);
        using var targetPicture = new Picture(Target());

        var found = sourcePicture.FindAll(targetPicture, 0.95).OrderBy(r => r.X).ToList();

        Assert.Equal([new Rectangle(30, 20, 40, 30), new Rectangle(200, 130, 40, 30)], found);
    }

    [Fact]
    public void Find_ReturnsEmptyWhenThePictureIsAbsent()
    {
        using var sourcePicture = new Picture(Noise(160, 120));
        using var targetPicture = new Picture(Target());

        Assert.Equal(Rectangle.Empty, sourcePicture.Find(targetPicture, 0.95));
    }

    [Fact]
    public void Find_SearchesAPictureMadeFromBytes()
    {
        var source = Noise(160, 120);
        using (var g = Graphics.FromImage(source))
        using (var target = Target())
            g.DrawImage(target, 50, 40);
        using var stream = new MemoryStream();
        source.Save(stream, ImageFormat.Png);

        using var sourcePicture = new Picture(stream.ToArray());
        using var targetPicture = new Picture(Target());

        Assert.Equal(new Rectangle(50, 40, 40, 30), sourcePicture.Find(targetPicture, 0.95));
    }

    private static void DrawBarcode(Graphics g, ZXing.BarcodeFormat format, string text, int x, int y)
    {
        var pixels = new BarcodeWriterPixelData
        {
            Format = format,
            Options = new EncodingOptions { Width = 160, Height = 160, Margin = 2 }
        }.Write(text);
        using var bitmap = new Bitmap(pixels.Width, pixels.Height, PixelFormat.Format32bppArgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, pixels.Width, pixels.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        Marshal.Copy(pixels.Pixels, 0, data.Scan0, pixels.Pixels.Length);
        bitmap.UnlockBits(data);
        g.DrawImage(bitmap, x, y);
    }

    [Fact]
    public void FindAllBarcodes_ReadsTheWantedFormatsTopToBottomAtAnyScale()
    {
        var image = new Bitmap(220, 400, PixelFormat.Format24bppRgb);
        using (var g = Graphics.FromImage(image))
        {
            g.Clear(Color.White);
            DrawBarcode(g, ZXing.BarcodeFormat.QR_CODE, "EVVIVIO-033", 30, 220);
            DrawBarcode(g, ZXing.BarcodeFormat.CODE_128, "CODE128-42", 30, 20);
        }
        using var picture = new Picture(image);

        var both = picture.FindAllBarcodes(BarcodeFormat.CODE_128 | BarcodeFormat.QR_CODE, true);
        var qrAtHalfScale = picture.FindAllBarcodes(BarcodeFormat.QR_CODE, true, 50);

        Assert.Equal([("CODE128-42", ZXing.BarcodeFormat.CODE_128), ("EVVIVIO-033", ZXing.BarcodeFormat.QR_CODE)],
            both.Select(r => (r.Text, r.BarcodeFormat)));
        var qr = Assert.Single(qrAtHalfScale);
        Assert.Equal("EVVIVIO-033", qr.Text);
        Assert.InRange(qr.Point.Y, both[1].Point.Y - 3, both[1].Point.Y + 3);
    }
}
