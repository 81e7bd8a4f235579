using System.Drawing;
using Images.Core;
using Xunit;

namespace ImagesCore.Tests;

/// <summary>Runs only with an X server (e.g. under xvfb-run).</summary>
public sealed class X11FactAttribute : FactAttribute
{
    public X11FactAttribute()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            Skip = "DISPLAY is unset: run under xvfb-run.";
    }
}

public class X11VirtualScreenTests
{
    [X11Fact]
    public void GetScreenshot_ClampsTheRegionToTheScreen()
    {
        var screen = new X11VirtualScreen();
        var bounds = screen.GetBounds();

        using var picture = screen.GetScreenshot(new Rectangle(bounds.Width - 30, 10, 100, 40));
        using var png = SixLabors.ImageSharp.Image.Load(picture.RawImageData);

        Assert.True(bounds.Width > 30 && bounds.Height > 50);
        Assert.Equal((30, 40), (png.Width, png.Height));
    }
}
