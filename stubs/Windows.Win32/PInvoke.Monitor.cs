// Stands in for the code Microsoft.Windows.CsWin32 generates for 068_UI's PopUpNotTopMost (user32: SetWindowPos,
// GetWindowRect, MonitorFromWindow, GetMonitorInfo), with the z-order constants that class names.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32
{
    public static partial class PInvoke
    {
        public static readonly HWND HWND_TOP = new(0);
        public static readonly HWND HWND_BOTTOM = new(1);
        public static readonly HWND HWND_TOPMOST = new(-1);
        public static readonly HWND HWND_NOTOPMOST = new(-2);

        /// <summary>Changes only the z-order: no move, resize, redraw or activation.</summary>
        public const SET_WINDOW_POS_FLAGS TOPMOST_FLAGS = SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE | SET_WINDOW_POS_FLAGS.SWP_NOOWNERZORDER
            | SET_WINDOW_POS_FLAGS.SWP_NOSIZE | SET_WINDOW_POS_FLAGS.SWP_NOMOVE | SET_WINDOW_POS_FLAGS.SWP_NOREDRAW | SET_WINDOW_POS_FLAGS.SWP_NOSENDCHANGING;

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(HWND hWnd, HWND hWndInsertAfter, int X, int Y, int cx, int cy, SET_WINDOW_POS_FLAGS uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(HWND hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern HMONITOR MonitorFromWindow(HWND hwnd, MONITOR_FROM_FLAGS dwFlags);

        [DllImport("user32.dll", EntryPoint = "GetMonitorInfoW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(HMONITOR hMonitor, ref MONITORINFO lpmi);
    }
}

namespace Windows.Win32.Foundation
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}

namespace Windows.Win32.Graphics.Gdi
{
    public readonly struct HMONITOR
    {
        public readonly nint Value;

        public HMONITOR(nint value) => Value = value;

        public static implicit operator nint(HMONITOR value) => value.Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MONITORINFO
    {
        public uint cbSize;
        public global::Windows.Win32.Foundation.RECT rcMonitor;
        public global::Windows.Win32.Foundation.RECT rcWork;
        public uint dwFlags;
    }

    public enum MONITOR_FROM_FLAGS : uint
    {
        MONITOR_DEFAULTTONEAREST = 0x00000002,
        MONITOR_DEFAULTTONULL = 0x00000000,
        MONITOR_DEFAULTTOPRIMARY = 0x00000001,
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    [Flags]
    public enum SET_WINDOW_POS_FLAGS : uint
    {
        SWP_ASYNCWINDOWPOS = 0x00004000u,
        SWP_DEFERERASE = 0x00002000u,
        SWP_DRAWFRAME = 0x00000020u,
        SWP_FRAMECHANGED = 0x00000020u,
        SWP_HIDEWINDOW = 0x00000080u,
        SWP_NOACTIVATE = 0x00000010u,
        SWP_NOCOPYBITS = 0x00000100u,
        SWP_NOMOVE = 0x00000002u,
        SWP_NOOWNERZORDER = 0x00000200u,
        SWP_NOREDRAW = 0x00000008u,
        SWP_NOREPOSITION = 0x00000200u,
        SWP_NOSENDCHANGING = 0x00000400u,
        SWP_NOSIZE = 0x00000001u,
        SWP_NOZORDER = 0x00000004u,
        SWP_SHOWWINDOW = 0x00000040u,
    }
}
