using System.Diagnostics;

namespace Desktop.Core.Services;

/// <summary>
/// Runs the xdotool program (apt: xdotool) found on PATH.
/// </summary>
public sealed class XdoTool : IXdo
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    public string Run(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("xdotool")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        foreach (var argument in arguments)
            startInfo.ArgumentList.Add(argument);

        using var process = Process.Start(startInfo)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        if (!process.WaitForExit(Timeout))
        {
            process.Kill();
            throw new TimeoutException($"xdotool {string.Join(' ', arguments)} did not end in {Timeout.TotalSeconds} s.");
        }
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"xdotool {string.Join(' ', arguments)} failed ({process.ExitCode}): {error.Result.Trim()}");
        return output.Result;
    }
}
