using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace Windows.Win32.Graphics.Gdi;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.18-beta+dc807e7787")]
[StructLayout(LayoutKind.Sequential)]
internal partial struct MONITORINFO
{
    internal uint cbSize;

    internal global::Windows.Win32.Foundation.RECT rcMonitor;

    internal global::Windows.Win32.Foundation.RECT rcWork;

    internal uint dwFlags;
}
