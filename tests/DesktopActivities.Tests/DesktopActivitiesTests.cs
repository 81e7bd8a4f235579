using System.Drawing;
using Activities.Desktop;
using Activities.Desktop.Core;
using Desktop.Core.Services;
using VALVINOR;
using VALVINOR.Core.Base;

namespace DesktopActivities.Tests;

public class DesktopActivitiesTests
{
    [X11Fact]
    public async Task MovesTheMouseAndTakesAScreenshot()
    {
        var file = System.IO.Path.Combine(Directory.CreateTempSubdirectory("shot").FullName, "screen.png");
        var script = new ScriptBuilder()
            .WithStep<MoveMouse>().WithOption(0)
                .WithPropertyValue(nameof(MoveMouse.PositionX), 300)
                .WithPropertyValue(nameof(MoveMouse.PositionY), 200)
            .WithStep<MoveMouse>().WithOption(1)
                .WithPropertyValue(nameof(MoveMouse.PositionX), 40)
                .WithPropertyValue(nameof(MoveMouse.PositionY), -20)
            .WithStep<DoScreenshot>()
                .WithPropertyValue(nameof(DoScreenshot.ImagePath), file)
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Contains("X=340\nY=180\n", new XdoTool().Run("getmouselocation", "--shell"));
        using var shot = new Bitmap(file);
        Assert.Equal(new Size(1280, 1024), shot.Size);
    }

    [X11Fact]
    public async Task ClickingAWindowThatIsNotThereEndsInElementNotFound()
    {
        var script = new ScriptBuilder()
            .WithStep<ClickElement>().WithOption(1)
                .WithPropertyValue(nameof(ClickElement.VisualDesktopProvider), VisualDesktopProvider.UIA3)
                .WithPropertyValue(nameof(ClickElement.XPath), "/Window[@Name='Notepad']")
                .WithPropertyValue(nameof(ClickElement.SearchTimeout), 1)
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.Empty(run.Log);
        Assert.StartsWith("Message_ElementNotFound", Assert.Single(run.Errors));
    }
}
