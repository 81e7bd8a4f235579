using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Activities.Image;
using Activities.Image.Enums;
using Images.Core;
using Images.Core.Entities;
using VALVINOR;
using VALVINOR.Core.Base;
using ZXing;
using ZXing.Common;

namespace DesktopActivities.Tests;

/// <summary>Runs only with an X server (xvfb-run) and xdotool.</summary>
public sealed class X11FactAttribute : FactAttribute
{
    public X11FactAttribute()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            Skip = "DISPLAY is unset: run under xvfb-run.";
    }
}

/// <summary>Shares the one X screen and pointer with the other desktop tests, so they run one after another.</summary>
[Collection("X screen")]
public class ImageActivitiesTests
{
    /// <summary>Coloured blocks from a seed, so each seed gives a picture found nowhere else; scale 2 gives it twice as large.</summary>
    internal static byte[] Blocks(int seed, int scale = 1)
    {
        var random = new Random(seed);
        int side = 15 * scale;
        using var bitmap = new Bitmap(8 * side, 6 * side, PixelFormat.Format24bppRgb);
        using (var g = Graphics.FromImage(bitmap))
            for (int y = 0; y < 6 * side; y += side)
                for (int x = 0; x < 8 * side; x += side)
                    using (var brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256))))
                        g.FillRectangle(brush, x, y, side, side);
        return Png(bitmap);
    }

    private static byte[] Png(Bitmap bitmap)
    {
        using var stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Png);
        return stream.ToArray();
    }

    private static string QrCodeFile(string text)
    {
        var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 200, Height = 200, Margin = 2 } }.Write(text);
        using var bitmap = new Bitmap(pixels.Width, pixels.Height, PixelFormat.Format32bppArgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, pixels.Width, pixels.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        Marshal.Copy(pixels.Pixels, 0, data.Scan0, pixels.Pixels.Length);
        bitmap.UnlockBits(data);
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".png");
        File.WriteAllBytes(path, Png(bitmap));
        return path;
    }

    /// <summary>The next click the window of <see cref="Show"/> prints, seen within 5 s.</summary>
    internal static string? NextClick(Process window)
    {
        var click = window.StandardOutput.ReadLineAsync();
        Assert.True(click.Wait(TimeSpan.FromSeconds(5)), "no click seen");
        return click.Result;
    }

    /// <summary>Shows the picture at (x, y) in a Tk window (python3-tk) that prints each click on it.</summary>
    internal static Process Show(byte[] png, int x, int y)
    {
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".png");
        File.WriteAllBytes(path, png);
        var window = Process.Start(new ProcessStartInfo("python3") { ArgumentList = { System.IO.Path.Combine(AppContext.BaseDirectory, "show_picture.py"), path, $"{x}", $"{y}" }, RedirectStandardOutput = true })!;
        Assert.Equal("shown", window.StandardOutput.ReadLine());
        return window;
    }

    [X11Fact]
    public async Task FindsAndClicksAPictureOnScreenAndReadsABarcode()
    {
        var picture = Blocks(1);
        using var window = Show(picture, 300, 200);
        try
        {
            var script = new ScriptBuilder()
                .WithScriptVariables("found", typeof(Rectangle))
                .WithScriptVariables("codes", typeof(List<BarcodeScannerResult>))
                .WithScriptVariables("shot", typeof(Picture))
                .WithScriptVariables("all", typeof(List<Rectangle>))
                .WithScriptVariables("exists", typeof(bool))
                .WithStep<FindImageOnScreen>().WithOption(0)
                    .WithPropertyValue(nameof(FindImageOnScreen.Target), new Picture(picture))
                    .WithPropertyExpression(nameof(FindImageOnScreen.Result), "found")
                .WithStep<ClickImage>()
                    .WithPropertyValue(nameof(ClickImage.Target), new Picture(picture))
                    .WithPropertyValue(nameof(ClickImage.PercentX), 25)
                // A picture taken from the screen, looked for as every match and as a yes/no.
                .WithStep<GetImage>().WithOption(1)
                    .WithPropertyExpression(nameof(GetImage.Coordinates), "new System.Drawing.Rectangle(300, 200, 120, 90)")
                    .WithPropertyExpression(nameof(GetImage.Result), "shot")
                .WithStep<FindImageOnScreen>().WithOption(1)
                    .WithPropertyExpression(nameof(FindImageOnScreen.Target), "shot")
                    .WithPropertyExpression(nameof(FindImageOnScreen.Rectangles), "all")
                .WithStep<ImageExist>()
                    .WithPropertyExpression(nameof(ImageExist.Target), "shot")
                    .WithPropertyExpression(nameof(ImageExist.Result), "exists")
                .WithStep<RecognizeBarcode>().WithOption(0)
                    .WithPropertyValue(nameof(RecognizeBarcode.ImagePath), QrCodeFile("EVVIVIO-20"))
                    .WithPropertyExpression(nameof(RecognizeBarcode.Result), "codes")
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "found.ToString()")
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "all.Count + \" \" + all[0].ToString() + \" \" + exists")
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "codes[0].Text")
                .Build();

            var run = await RobotRun.RunAsync(script);

            Assert.True(run.Errors.Count == 0, run.ToString());
            var shown = new Rectangle(300, 200, 120, 90).ToString();
            Assert.Equal(new[] { shown, $"1 {shown} True", "EVVIVIO-20" }, run.Log);
            // 25 % across and half way down the picture.
            Assert.Equal("click 30 45", NextClick(window));
        }
        finally
        {
            window.Kill();
        }
    }

    [X11Fact]
    public async Task FindsAPictureShownAtTwiceItsSizeWholeAndInFragments()
    {
        using var window = Show(Blocks(4, 2), 900, 700);
        try
        {
            var script = new ScriptBuilder()
                .WithScriptVariables("whole", typeof(Rectangle))
                .WithScriptVariables("fragmented", typeof(Rectangle))
                .WithStep<FindImageOnScreen>().WithOption(0)
                    .WithPropertyValue(nameof(FindImageOnScreen.Target), new Picture(Blocks(4)))
                    .WithPropertyExpression(nameof(FindImageOnScreen.Result), "whole")
                .WithStep<FindImageOnScreen>().WithOption(0)
                    .WithPropertyValue(nameof(FindImageOnScreen.Target), new Picture(Blocks(4)))
                    .WithPropertyValue(nameof(FindImageOnScreen.WithFragmentation), true)
                    .WithPropertyExpression(nameof(FindImageOnScreen.Result), "fragmented")
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "whole.ToString()")
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "fragmented.ToString()")
                .Build();

            var run = await RobotRun.RunAsync(script);

            Assert.True(run.Errors.Count == 0, run.ToString());
            var shown = new Rectangle(900, 700, 240, 180).ToString();
            Assert.Equal(new[] { shown, shown }, run.Log);
        }
        finally
        {
            window.Kill();
        }
    }

    [Fact]
    public async Task ReadsABarcodeFromAPictureMadeFromBytes()
    {
        var file = QrCodeFile("ORDER-7731");
        var script = new ScriptBuilder()
            .WithScriptVariables("sheet", typeof(Picture))
            .WithScriptVariables("fromFile", typeof(List<BarcodeScannerResult>))
            .WithScriptVariables("fromPicture", typeof(List<BarcodeScannerResult>))
            .WithStep<RecognizeBarcode>().WithOption(0)
                .WithPropertyValue(nameof(RecognizeBarcode.ImagePath), file)
                .WithPropertyValue(nameof(RecognizeBarcode.Formats), Images.Core.Enums.BarcodeFormat.QR_CODE)
                .WithPropertyExpression(nameof(RecognizeBarcode.Result), "fromFile")
            .WithStep<GetImage>().WithOption(0)
                .WithPropertyValue(nameof(GetImage.FilePath), file)
                .WithPropertyExpression(nameof(GetImage.Result), "sheet")
            .WithStep<RecognizeBarcode>().WithOption(1)
                .WithPropertyExpression(nameof(RecognizeBarcode.Target), "sheet")
                .WithPropertyValue(nameof(RecognizeBarcode.Formats), Images.Core.Enums.BarcodeFormat.QR_CODE)
                .WithPropertyExpression(nameof(RecognizeBarcode.Result), "fromPicture")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "fromFile[0].Text + \" \" + fromFile[0].Point")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "fromPicture[0].Text + \" \" + fromPicture[0].Point")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.StartsWith("ORDER-7731 {X=", run.Log[0]);
        Assert.Equal(new[] { run.Log[0], run.Log[0] }, run.Log);
    }

    [X11Fact]
    public async Task WaitingForAPictureThatNeverShowsTimesOut()
    {
        var script = new ScriptBuilder()
            .WithStep<WaitWhileImageOnScreen>().WithOption((int)ImageStates.ImageNotOnScreen)
                .WithPropertyValue(nameof(WaitWhileImageOnScreen.Target), new Picture(Blocks(2)))
                .WithPropertyValue(nameof(WaitWhileImageOnScreen.Timeout), 1)
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.Empty(run.Log);
        Assert.StartsWith("The operation timed out.", Assert.Single(run.Errors));
    }
}
