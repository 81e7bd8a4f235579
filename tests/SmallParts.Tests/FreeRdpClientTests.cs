using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SmallParts.Tests;

/// <summary>
/// Runs FreeRdpClient from its command line; the session goes through Debian's xfreerdp.
/// </summary>
public class FreeRdpClientTests
{
    private static (int ExitCode, string Output) Run(params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "FreeRdpClient.dll"));
        foreach (var arg in args)
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var errors = process.StandardError.ReadToEndAsync();
        Assert.True(process.WaitForExit(60_000));
        return (process.ExitCode, output.Result + errors.Result);
    }

    [Fact]
    public void A_too_small_desktop_is_refused()
    {
        var (exitCode, output) = Run("--host", "127.0.0.1", "--port", "3389", "-u", "bob", "-p", "pw", "-w", "640", "-h", "600");
        Assert.Equal(1, exitCode);
        Assert.Contains("--width must be between 800", output);
    }

    [Fact]
    public void A_failed_session_exits_with_its_error_code()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var (exitCode, output) = Run("--host", "127.0.0.1", "--port", closedPort.ToString(), "-u", "bob", "-p", "pw", "-w", "800", "-h", "600");

        Assert.NotEqual(0, exitCode);
        Assert.Contains($"connection interrupted (code {exitCode})", output);
    }
}
