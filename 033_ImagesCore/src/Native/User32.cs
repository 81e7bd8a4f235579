using System.Runtime.InteropServices;

namespace Images.Core.Native;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal static class User32
{
    internal enum SystemMetric
    {
        SM_CXSCREEN = 0,
        SM_CYSCREEN = 1,
        SM_XVIRTUALSCREEN = 76,
        SM_YVIRTUALSCREEN = 77,
        SM_CXVIRTUALSCREEN = 78,
        SM_CYVIRTUALSCREEN = 79,
        SM_CMONITORS = 80,
    }

    [DllImport("user32.dll")]
    internal static extern int GetSystemMetrics(SystemMetric smIndex);
}
