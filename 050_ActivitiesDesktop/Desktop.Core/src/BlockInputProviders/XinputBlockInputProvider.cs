using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Desktop.Core.BlockInputProviders;

/// <summary>
/// Disables the user's pointers and keyboards of the X session with the xinput program (apt: xinput) found on
/// PATH. The XTEST devices that xdotool drives stay on, so the robot's own input still goes through.
/// </summary>
public sealed class XinputBlockInputProvider : IBlockInputProvider
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    // "⎜   ↳ Xvfb mouse    id=6    [slave  pointer  (2)]"; a disabled device is listed as a floating slave.
    private static readonly Regex UserDevice = new(@"^(?!.*XTEST).*\bid=(\d+)\s+\[slave\s+(pointer|keyboard)", RegexOptions.Multiline);

    private readonly List<string> _disabled = new();

    public void Block()
    {
        foreach (Match device in UserDevice.Matches(Run("list", "--short")))
        {
            Run("disable", device.Groups[1].Value);
            _disabled.Add(device.Groups[1].Value);
        }
    }

    public void UnBlock()
    {
        foreach (var id in _disabled)
            Run("enable", id);
        _disabled.Clear();
    }

    public IDisposable UnblockAndCreateBlocker()
    {
        var wasBlocked = _disabled.Count > 0;
        if (wasBlocked)
            UnBlock();
        return new Reblocker(this, wasBlocked);
    }

    private static string Run(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("xinput")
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
            throw new TimeoutException($"xinput {string.Join(' ', arguments)} did not end in {Timeout.TotalSeconds} s.");
        }
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"xinput {string.Join(' ', arguments)} failed ({process.ExitCode}): {error.Result.Trim()}");
        return output.Result;
    }

    private sealed class Reblocker(XinputBlockInputProvider provider, bool block) : IDisposable
    {
        public void Dispose()
        {
            if (block)
            {
                block = false;
                provider.Block();
            }
        }
    }
}
