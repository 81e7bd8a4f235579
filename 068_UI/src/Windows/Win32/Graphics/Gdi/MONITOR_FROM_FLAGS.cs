using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.18-beta+dc807e7787")]
internal enum MONITOR_FROM_FLAGS : uint
{
    MONITOR_DEFAULTTONEAREST = 0x00000002,
    MONITOR_DEFAULTTONULL = 0x00000000,
    MONITOR_DEFAULTTOPRIMARY = 0x00000001,
}
