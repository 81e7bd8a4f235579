using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NetworkActivities.Tests;

/// <summary>
/// A server process started for one test in its own temp folder, stopped (with its children) and
/// its folder removed on dispose.
/// </summary>
internal sealed class Server : IDisposable
{
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    private Server(string dir, string fileName, string arguments)
    {
        Dir = dir;
        _process = new Process { StartInfo = new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, RedirectStandardError = true } };
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.Start();
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public string Dir { get; }

    /// <summary>Starts the program and waits (10 s at most) until every port takes connections.</summary>
    public static Server Start(string dir, string fileName, string arguments, string host, params int[] ports)
    {
        var server = new Server(dir, fileName, arguments);
        var deadline = DateTime.UtcNow.AddSeconds(10);
        foreach (var port in ports)
        {
            while (!CanConnect(host, port))
            {
                if (server._process.HasExited || DateTime.UtcNow > deadline)
                {
                    server.Dispose();
                    throw new InvalidOperationException($"{fileName} did not listen on {host}:{port}: {server._output}");
                }

                Thread.Sleep(100);
            }
        }

        return server;
    }

    public static string NewDir(string prefix)
    {
        var dir = Directory.CreateTempSubdirectory(prefix).FullName;
        // Servers that drop privileges must reach their files.
        File.SetUnixFileMode(dir, (UnixFileMode)0b111_101_101);
        return dir;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// A loopback address whose given port is free, for activities that always use the protocol's
    /// standard port (binding it needs root).
    /// </summary>
    public static string FreeLoopbackHost(int port)
    {
        for (var i = 1; i < 30; i++)
        {
            var host = $"127.0.0.{i}";
            try
            {
                var listener = new TcpListener(IPAddress.Parse(host), port);
                listener.Start();
                listener.Stop();
                return host;
            }
            catch (SocketException)
            {
            }
        }

        throw new InvalidOperationException($"No loopback address with port {port} free.");
    }

    public static void Run(string fileName, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{fileName} {arguments}: {error}");
        }
    }

    private static bool CanConnect(string host, int port)
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(host, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        // A polite stop lets the server end and reap its own children first.
        if (!_process.HasExited)
        {
            Run("kill", $"-TERM {_process.Id}");
            if (!_process.WaitForExit(5000))
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
        }

        _process.Dispose();
        Directory.Delete(Dir, true);
    }
}
