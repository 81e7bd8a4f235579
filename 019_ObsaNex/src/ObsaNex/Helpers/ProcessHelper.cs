using System.Diagnostics;
using System.Management;
using System.Runtime.Versioning;

namespace ObsaNex.Helpers
{
    /// <summary>
    /// Starts a program by name (found the way the shell finds it: PATH, or App Paths on Windows).
    /// </summary>
    public static class ProcessHelper
    {
        public static Process Start(string fileName, string arguments)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty) { UseShellExecute = true });
        }

        /// <summary>The first running process of that executable name whose command line contains the argument, or null.</summary>
        [SupportedOSPlatform("windows")]
        public static Process? GetByNameAndArgument(string executableName, string argument)
        {
            using var searcher = new ManagementObjectSearcher("SELECT ProcessId, CommandLine FROM Win32_Process WHERE Name = '" + executableName.Replace("'", "''") + "'");
            foreach (var process in searcher.Get().Cast<ManagementObject>())
            {
                if (process["CommandLine"] is string commandLine && commandLine.Contains(argument, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        return Process.GetProcessById(Convert.ToInt32(process["ProcessId"]));
                    }
                    catch (ArgumentException)
                    {
                        // The process has ended meanwhile.
                    }
                }
            }

            return null;
        }
    }
}
