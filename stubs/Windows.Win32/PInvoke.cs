// Stands in for the code Microsoft.Windows.CsWin32 generates from NativeMethods.txt (user32: WindowFromPoint,
// GetWindowLong, GetAncestor).
using System.Drawing;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32
{
    public static partial class PInvoke
    {
        [DllImport("user32.dll")]
        public static extern HWND WindowFromPoint(Point point);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW", SetLastError = true)]
        public static extern int GetWindowLong(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex);

        [DllImport("user32.dll")]
        public static extern HWND GetAncestor(HWND hwnd, GET_ANCESTOR_FLAGS gaFlags);
    }
}

namespace Windows.Win32.Foundation
{
    public readonly struct HWND
    {
        public readonly nint Value;

        public HWND(nint value) => Value = value;

        public bool IsNull => Value == 0;

        public static explicit operator nint(HWND value) => value.Value;

        public static explicit operator HWND(nint value) => new(value);
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    public enum WINDOW_LONG_PTR_INDEX
    {
        GWL_STYLE = -16
    }

    [Flags]
    public enum WINDOW_STYLE : uint
    {
        WS_CHILDWINDOW = 0x40000000
    }

    public enum GET_ANCESTOR_FLAGS : uint
    {
        GA_ROOT = 2
    }
}
