using System.Diagnostics;

namespace Desktop.Core.Services;

/// <summary>
/// Runs the xdotool program (apt: xdotool) found on PATH.
/// </summary>
public sealed class XdoTool : IXdo
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    public string Run(params string[] arguments) => RunProgram("xdotool", arguments);

    /// <summary>Runs a program found on PATH for at most 10 s; its output, or an exception with its error output.</summary>
    internal static string RunProgram(string program, string[] arguments)
    {
        var startInfo = new ProcessStartInfo(program)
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
            throw new TimeoutException($"{program} {string.Join(' ', arguments)} did not end in {Timeout.TotalSeconds} s.");
        }
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"{program} {string.Join(' ', arguments)} failed ({process.ExitCode}): {error.Result.Trim()}");
        return output.Result;
    }
}
