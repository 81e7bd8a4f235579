// The CsWin32 call 035 adds to the generated Windows.Win32.PInvoke (stubs/Windows.Win32 lacks it); it hides that
// class in this assembly.
using Windows.Win32.Foundation;

namespace Windows.Win32
{
    internal static class PInvoke
    {
        [global::System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(HWND hWnd);
    }
}
