using System.Diagnostics;
using Xunit;

namespace RunnerApp.Tests;

/// <summary>
/// Starts the built Runner on a private Xvfb display: the first copy opens its windows, a second copy started in
/// the same session exits at once without a window.
/// </summary>
public class SingleInstanceTests
{
    private static readonly string RunnerPath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
        "../../../../../030_Runner/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net10.0/Runner"));

    [Fact]
    public void SecondLaunchInTheSameSessionExitsWhileTheFirstKeepsRunning()
    {
        var display = ":" + Random.Shared.Next(200, 400);
        using var xvfb = Process.Start(new ProcessStartInfo("Xvfb", $"{display} -screen 0 1280x1024x24 -noreset") { UseShellExecute = false })!;
        Process? first = null;
        try
        {
            Thread.Sleep(1000);
            first = StartRunner(display);
            // The first copy must still be up once its main window has had time to open.
            if (first.WaitForExit(8000))
                Assert.Fail("the first Runner exited: " + first.StandardError.ReadToEnd());

            using var second = StartRunner(display);
            Assert.True(second.WaitForExit(15000), "the second Runner did not exit");
            Assert.Equal(0, second.ExitCode);
            Assert.False(first.HasExited);
        }
        finally
        {
            if (first is { HasExited: false })
                first.Kill(true);
            first?.Dispose();
            xvfb.Kill();
        }
    }

    private static Process StartRunner(string display)
    {
        var info = new ProcessStartInfo(RunnerPath) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
        info.Environment["DISPLAY"] = display;
        return Process.Start(info)!;
    }
}
