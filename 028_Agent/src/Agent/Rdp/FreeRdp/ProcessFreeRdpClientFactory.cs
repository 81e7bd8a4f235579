using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.Versioning;
using Microsoft.Extensions.Logging;

namespace Agent.Rdp.FreeRdp;

/// <summary>
/// Windows RDP clients: FreeRdpClient (Legacy; the password goes through an anonymous pipe) or
/// wfreerdp (Modern; the password goes through standard input).
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class ProcessFreeRdpClientFactory : IRdpClientFactory
{
    private readonly IFreeRdpClientLocator _freeRdpClientLocator;
    private readonly IWFreeRdpLocator _wFreeRdpLocator;
    private readonly ISessionWaiter _sessionWaiter;
    private readonly ILoggerFactory _loggerFactory;
    private readonly WFreerdpConnectionOptions _options;
    private RdpClientKind _kind = RdpClientKind.Modern;

    public ProcessFreeRdpClientFactory(IFreeRdpClientLocator freeRdpClientLocator, IWFreeRdpLocator wFreeRdpLocator, ISessionWaiter sessionWaiter, ILoggerFactory loggerFactory)
        : this(freeRdpClientLocator, wFreeRdpLocator, sessionWaiter, null, loggerFactory)
    {
    }

    /// <summary>The Agent (058) passes its wfreerdp options; without them wfreerdp gets only the connection's arguments.</summary>
    public ProcessFreeRdpClientFactory(IFreeRdpClientLocator freeRdpClientLocator, IWFreeRdpLocator wFreeRdpLocator, ISessionWaiter sessionWaiter, WFreerdpConnectionOptions? options, ILoggerFactory loggerFactory)
    {
        _options = options ?? new WFreerdpConnectionOptions();
        _freeRdpClientLocator = freeRdpClientLocator ?? throw new ArgumentNullException(nameof(freeRdpClientLocator));
        _wFreeRdpLocator = wFreeRdpLocator ?? throw new ArgumentNullException(nameof(wFreeRdpLocator));
        _sessionWaiter = sessionWaiter ?? throw new ArgumentNullException(nameof(sessionWaiter));
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
    }

    public void SetRdpClientKind(RdpClientKind kind) => _kind = kind;

    public IRdpClient CreateClient()
        => new ProcessRdpClient(_kind == RdpClientKind.Legacy ? PrepareFreeRdpClient : PrepareWFreeRdp,
            _sessionWaiter, _loggerFactory.CreateLogger<ProcessRdpClient>());

    private (ProcessStartInfo, Action<Process>) PrepareFreeRdpClient(RdpConnectionOptions options)
    {
        var pipe = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable);
        var startInfo = new ProcessStartInfo(_freeRdpClientLocator.GetRdpClientExecutablePath());
        startInfo.ArgumentList.Add("--host");
        startInfo.ArgumentList.Add(options.Host);
        startInfo.ArgumentList.Add("--port");
        startInfo.ArgumentList.Add(options.Port.ToString());
        startInfo.ArgumentList.Add("-u");
        startInfo.ArgumentList.Add(options.UserName.Name);
        if (!string.IsNullOrEmpty(options.UserName.Domain))
        {
            startInfo.ArgumentList.Add("--domain");
            startInfo.ArgumentList.Add(options.UserName.Domain);
        }
        startInfo.ArgumentList.Add("--pipehandle");
        startInfo.ArgumentList.Add(pipe.GetClientHandleAsString());
        startInfo.ArgumentList.Add("-w");
        startInfo.ArgumentList.Add(options.DesktopWidth.ToString());
        startInfo.ArgumentList.Add("-h");
        startInfo.ArgumentList.Add(options.DesktopHeight.ToString());

        return (startInfo, _ =>
        {
            using (pipe)
            using (var writer = new BinaryWriter(pipe))
            {
                pipe.DisposeLocalCopyOfClientHandle();
                writer.Write(options.Password);
            }
        });
    }

    private (ProcessStartInfo, Action<Process>) PrepareWFreeRdp(RdpConnectionOptions options)
    {
        var prepared = FreeRdpArguments.Prepare(_wFreeRdpLocator.GetRdpClientExecutablePath(), options);
        foreach (var argument in _options.Arguments ?? new List<string>())
        {
            prepared.Item1.ArgumentList.Add(argument);
        }

        return prepared;
    }
}

/// <summary>FreeRDP's own command line (wfreerdp, xfreerdp), the password read from standard input.</summary>
internal static class FreeRdpArguments
{
    internal static (ProcessStartInfo, Action<Process>) Prepare(string executable, RdpConnectionOptions options)
    {
        var startInfo = new ProcessStartInfo(executable) { RedirectStandardInput = true };
        startInfo.ArgumentList.Add($"/v:{options.Host}:{options.Port}");
        startInfo.ArgumentList.Add($"/u:{options.UserName.Name}");
        if (!string.IsNullOrEmpty(options.UserName.Domain))
        {
            startInfo.ArgumentList.Add($"/d:{options.UserName.Domain}");
        }
        startInfo.ArgumentList.Add($"/w:{options.DesktopWidth}");
        startInfo.ArgumentList.Add($"/h:{options.DesktopHeight}");
        startInfo.ArgumentList.Add("/cert:ignore");
        startInfo.ArgumentList.Add("/from-stdin:force");

        return (startInfo, process =>
        {
            try
            {
                process.StandardInput.WriteLine(options.Password);
                process.StandardInput.Close();
            }
            catch (IOException)
            {
                // The client has already ended; ConnectAsync reports its exit code.
            }
        });
    }
}
