using System.Runtime.Versioning;
using Desktop.Core.Native;

namespace Desktop.Core.BlockInputProviders;

/// <summary>
/// user32 BlockInput. Windows lifts the block itself on Ctrl+Alt+Del.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsBlockInputProvider : IBlockInputProvider
{
    private bool _isBlocked;

    public void Block()
    {
        if (!User32.BlockInput(true))
            throw new System.ComponentModel.Win32Exception();
        _isBlocked = true;
    }

    public void UnBlock()
    {
        User32.BlockInput(false);
        _isBlocked = false;
    }

    public IDisposable UnblockAndCreateBlocker()
    {
        var wasBlocked = _isBlocked;
        if (wasBlocked)
            UnBlock();
        return new Reblocker(this, wasBlocked);
    }

    private sealed class Reblocker(WindowsBlockInputProvider provider, bool block) : IDisposable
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
