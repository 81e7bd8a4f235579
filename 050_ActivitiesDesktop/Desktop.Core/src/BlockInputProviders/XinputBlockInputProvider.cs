using System.Text.RegularExpressions;
using Desktop.Core.Services;

namespace Desktop.Core.BlockInputProviders;

/// <summary>
/// Disables the user's pointers and keyboards of the X session with the xinput program (apt: xinput) found on
/// PATH. The XTEST devices that xdotool drives stay on, so the robot's own input still goes through.
/// </summary>
public sealed class XinputBlockInputProvider : IBlockInputProvider
{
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

    private static string Run(params string[] arguments) => XdoTool.RunProgram("xinput", arguments);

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
