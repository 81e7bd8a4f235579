/*
 * Reports the bounds of the Windows virtual screen, which spans all monitors, from
 * GetSystemMetrics; callers use it to size screenshots and to shift found rectangles into screen
 * coordinates.
 */
using Images.Core.Native;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Images.Core.Helpers;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal static class ScreenHelper
{
    /// <summary>
    /// Evaluated once per process: a non-zero SM_CMONITORS count selects the virtual-screen
    /// metrics.
    /// </summary>
    private static readonly Lazy<bool> _multiMonitorSupportLazy
        = new Lazy<bool>(() => User32.GetSystemMetrics(User32.SystemMetric.SM_CMONITORS) != 0);

    internal static Rectangle VirtualScreen 
    {
        get
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                throw new PlatformNotSupportedException();
            }

            int x, y, width, height;
            if (_multiMonitorSupportLazy.Value)
            {
                // The origin can be negative when a monitor lies to the left of or above the
                // primary one.
                x = User32.GetSystemMetrics(User32.SystemMetric.SM_XVIRTUALSCREEN);
                y = User32.GetSystemMetrics(User32.SystemMetric.SM_YVIRTUALSCREEN);
                width = User32.GetSystemMetrics(User32.SystemMetric.SM_CXVIRTUALSCREEN);
                height = User32.GetSystemMetrics(User32.SystemMetric.SM_CYVIRTUALSCREEN);
            }
            else
            {
                // Fallback: the primary screen, placed at the origin.
                x = 0;
                y = 0;
                width = User32.GetSystemMetrics(User32.SystemMetric.SM_CXSCREEN);
                height = User32.GetSystemMetrics(User32.SystemMetric.SM_CYSCREEN);
            }

            return new Rectangle(x, y, width, height);
        }
    }
}
