using System.Drawing;
using System.Runtime.Versioning;
using Activities.Desktop.Core;
using Desktop.Core.Native;

namespace Desktop.Core.Mouse;

/// <summary>
/// The Windows mouse, through SetCursorPos and SendInput.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsMouseEmulator : IMouseEmulator
{
    public void MoveCursorTo(Point point)
    {
        if (!User32.SetCursorPos(point.X, point.Y))
            throw new System.ComponentModel.Win32Exception();
    }

    public void Click(MouseClickType clickType)
    {
        switch (clickType)
        {
            case MouseClickType.MouseDown: User32.Send(User32.MouseInput(User32.MOUSEEVENTF_LEFTDOWN)); return;
            case MouseClickType.MouseUp: User32.Send(User32.MouseInput(User32.MOUSEEVENTF_LEFTUP)); return;
            case MouseClickType.DoubleClick: Click(MouseClickType.LeftClick); Click(MouseClickType.LeftClick); return;
        }

        var (down, up) = clickType switch
        {
            MouseClickType.LeftClick => (User32.MOUSEEVENTF_LEFTDOWN, User32.MOUSEEVENTF_LEFTUP),
            MouseClickType.RightClick => (User32.MOUSEEVENTF_RIGHTDOWN, User32.MOUSEEVENTF_RIGHTUP),
            MouseClickType.MiddleClick => (User32.MOUSEEVENTF_MIDDLEDOWN, User32.MOUSEEVENTF_MIDDLEUP),
            _ => throw new ArgumentOutOfRangeException(nameof(clickType), clickType, null)
        };
        User32.Send(User32.MouseInput(down), User32.MouseInput(up));
    }
}
