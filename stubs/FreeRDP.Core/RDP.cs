// Stands for FreeRDP.Core's RDP connection (the wrapper of native FreeRDP is not served):
// it hands the session on to Debian's xfreerdp (package freerdp2-x11), with the members 048 calls.
using System.Diagnostics;

namespace FreeRDP.Core
{
    public sealed class ConnectionSettings
    {
        public int DesktopWidth { get; set; }
        public int DesktopHeight { get; set; }
    }

    public sealed class ErrorInfoEventArgs : EventArgs
    {
        public ErrorInfoEventArgs(uint errorCode) => ErrorCode = errorCode;

        /// <summary>The code the session ended with: xfreerdp's exit code.</summary>
        public uint ErrorCode { get; }
    }

    public sealed class RDP : IDisposable
    {
        /// <summary>How long Connect waits for xfreerdp to fail before the session counts as connected.</summary>
        private static readonly TimeSpan _connectWait = TimeSpan.FromSeconds(5);

        private Process? _process;

        /// <summary>Raised when the session ends, with the code it ended with.</summary>
        public event EventHandler<ErrorInfoEventArgs>? ErrorInfo;

        public bool Connected => _process is { HasExited: false };

        public void Connect(string host, string domain, string user, string password, int port, ConnectionSettings settings)
        {
            var start = new ProcessStartInfo("xfreerdp")
            {
                RedirectStandardInput = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add($"/v:{host}:{port}");
            start.ArgumentList.Add($"/u:{user}");
            if (!string.IsNullOrEmpty(domain))
                start.ArgumentList.Add($"/d:{domain}");
            start.ArgumentList.Add($"/w:{settings.DesktopWidth}");
            start.ArgumentList.Add($"/h:{settings.DesktopHeight}");
            start.ArgumentList.Add("/cert:ignore");
            // The password goes through standard input, not the command line.
            start.ArgumentList.Add("/from-stdin:force");

            _process = new Process { StartInfo = start, EnableRaisingEvents = true };
            _process.Exited += (_, _) => ErrorInfo?.Invoke(this, new ErrorInfoEventArgs(unchecked((uint)_process.ExitCode)));
            _process.Start();
            try
            {
                _process.StandardInput.WriteLine(password);
                _process.StandardInput.Close();
            }
            catch (IOException)
            {
                // xfreerdp has already ended; Exited reports its code.
            }
            _process.WaitForExit(_connectWait);
        }

        public void Dispose()
        {
            if (_process is null)
                return;
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }
}
