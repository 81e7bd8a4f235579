using System.Runtime.Versioning;
using Desktop.Core.BlockInputProviders;
using Desktop.Core.Native;

namespace Desktop.Core.Keyboard;

/// <summary>
/// The Windows keyboard, through SendInput. EmulatedKeyCode values are virtual-key codes.
/// Input blocked by the provider is let through while keys are sent.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsKeyboardEmulator : IKeyboardEmulator
{
    private readonly IBlockInputProvider _blockInputProvider;

    public WindowsKeyboardEmulator(IBlockInputProvider blockInputProvider) => _blockInputProvider = blockInputProvider;

    public void HoldKey(EmulatedKeyCode key) => Send(User32.KeyInput((ushort)key, 0, 0));

    public void ReleaseKey(EmulatedKeyCode key) => Send(User32.KeyInput((ushort)key, 0, User32.KEYEVENTF_KEYUP));

    /// <summary>
    /// Each character goes as a Unicode key press, so the keyboard layout does not matter.
    /// </summary>
    public void SendInput(string text)
        => Send(text.SelectMany(c => new[] { User32.KeyInput(0, c, User32.KEYEVENTF_UNICODE), User32.KeyInput(0, c, User32.KEYEVENTF_UNICODE | User32.KEYEVENTF_KEYUP) }).ToArray());

    private void Send(params User32.INPUT[] inputs)
    {
        using (_blockInputProvider.UnblockAndCreateBlocker())
        {
            User32.Send(inputs);
        }
    }
}
