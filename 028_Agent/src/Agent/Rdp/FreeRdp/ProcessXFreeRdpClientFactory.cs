using System.Runtime.Versioning;
using Microsoft.Extensions.Logging;

namespace Agent.Rdp.FreeRdp;

/// <summary>Linux RDP client: Debian's xfreerdp (package freerdp2-x11) from PATH.</summary>
[SupportedOSPlatform("linux")]
public sealed class ProcessXFreeRdpClientFactory : IRdpClientFactory
{
    private readonly ISessionWaiter _sessionWaiter;
    private readonly ILoggerFactory _loggerFactory;

    public ProcessXFreeRdpClientFactory(ISessionWaiter sessionWaiter, ILoggerFactory loggerFactory)
    {
        _sessionWaiter = sessionWaiter ?? throw new ArgumentNullException(nameof(sessionWaiter));
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
    }

    /// <summary>xfreerdp is the only client here, so the kind changes nothing.</summary>
    public void SetRdpClientKind(RdpClientKind kind)
    {
    }

    public IRdpClient CreateClient()
        => new ProcessRdpClient(options => FreeRdpArguments.Prepare("xfreerdp", options), _sessionWaiter, _loggerFactory.CreateLogger<ProcessRdpClient>());
}
