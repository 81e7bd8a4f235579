using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Tests.Shared;

/// <summary>
/// Starts 045 as its README does, on a free port, and returns once it listens. Another test may take
/// the port between picking and binding it; the host then never listens, and another port is tried.
/// </summary>
public static class WebMessagingHostProcess
{
    public static (Process Host, int Port) Start(string executable)
    {
        while (true)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var host = Process.Start(new ProcessStartInfo(executable, $"--Port {port}") { RedirectStandardOutput = true, UseShellExecute = false })!;
            var listening = Task.Run(() =>
            {
                string? line;
                while ((line = host.StandardOutput.ReadLine()) != null && !line.Contains("listening on"))
                {
                }

                return line != null;
            });
            if (listening.Wait(TimeSpan.FromSeconds(20)) && listening.Result)
                return (host, port);
            host.Kill();
            host.WaitForExit();
            host.Dispose();
        }
    }
}
