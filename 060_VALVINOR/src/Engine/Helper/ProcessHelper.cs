using System.Diagnostics;

namespace VALVINOR.Engine.Helper
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Opens a file, program or URL through the system shell and releases the process handle
        /// at once, without waiting for it.
        /// </summary>
        public static void StartAndDispose(string fileName, string arguments = null)
        {
            var startInfo = new ProcessStartInfo(fileName)
            {
                UseShellExecute = true,
            };

            if (!string.IsNullOrEmpty(arguments))
            {
                startInfo.Arguments = arguments;
            }

            Process.Start(startInfo)?.Dispose();
        }
    }
}
