using System.Diagnostics;
using System.Drawing;
using Activities.Desktop;
using Activities.Desktop.Core;
using Activities.Image;
using Desktop.Core.Services;
using Images.Core;
using VALVINOR;
using VALVINOR.Core.Base;

namespace DesktopActivities.Tests;

[Collection("X screen")]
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
    public async Task ClicksAWindowAtAScreenPointAndLeavesTheUsersDevicesOn()
    {
        using var window = ImageActivitiesTests.Show(ImageActivitiesTests.Blocks(3), 700, 500);
        try
        {
            var script = new ScriptBuilder()
                .WithStep<ClickElement>().WithOption(0)
                    .WithPropertyValue(nameof(ClickElement.CoordinateX), 710)
                    .WithPropertyValue(nameof(ClickElement.CoordinateY), 520)
                .Build();

            var run = await RobotRun.RunAsync(script);

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal("click 10 20", ImageActivitiesTests.NextClick(window));
            // xinput lists a disabled device as a floating slave.
            var devices = Process.Start(new ProcessStartInfo("xinput", "list --short") { RedirectStandardOutput = true })!.StandardOutput.ReadToEnd();
            Assert.Matches(@"Xvfb mouse\s+id=\d+\s+\[slave  pointer", devices);
        }
        finally
        {
            window.Kill();
        }
    }

    [X11Fact]
    public async Task MouseStepsAtThePointWhereThePointerIsAlsoArrive()
    {
        var picture = ImageActivitiesTests.Blocks(4);
        using var window = ImageActivitiesTests.Show(picture, 700, 500);
        try
        {
            // Each second step finds the pointer at its point already (FlaUI's Mouse, then ClickImage's mouse emulator).
            var script = new ScriptBuilder()
                .WithStep<MoveMouse>().WithOption(0)
                    .WithPropertyValue(nameof(MoveMouse.PositionX), 710)
                    .WithPropertyValue(nameof(MoveMouse.PositionY), 520)
                .WithStep<ClickElement>().WithOption(0)
                    .WithPropertyValue(nameof(ClickElement.CoordinateX), 710)
                    .WithPropertyValue(nameof(ClickElement.CoordinateY), 520)
                .WithStep<ClickImage>().WithPropertyValue(nameof(ClickImage.Target), new Picture(picture))
                .WithStep<ClickImage>().WithPropertyValue(nameof(ClickImage.Target), new Picture(picture))
                .Build();

            var run = await RobotRun.RunAsync(script);

            Assert.True(run.Errors.Count == 0, run.ToString());
            foreach (var expected in new[] { "click 10 20", "click 60 45", "click 60 45" })
                Assert.Equal(expected, ImageActivitiesTests.NextClick(window));
        }
        finally
        {
            window.Kill();
        }
    }

    [X11Fact]
    public async Task BlockMouseAndKeyboardRunsItsChildWithTheUsersMouseOffThenOn()
    {
        var script = new ScriptBuilder()
            .WithStep<BlockMouseAndKeyboard>().Do(child => child
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                    "System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(\"xinput\", \"list --short\") { RedirectStandardOutput = true }).StandardOutput.ReadToEnd()"))
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Matches(@"Xvfb mouse\s+id=\d+\s+\[floating slave", Assert.Single(run.Log));
        var devices = Process.Start(new ProcessStartInfo("xinput", "list --short") { RedirectStandardOutput = true })!.StandardOutput.ReadToEnd();
        Assert.Matches(@"Xvfb mouse\s+id=\d+\s+\[slave  pointer", devices);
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
