using System.Runtime.Versioning;
using Cassia;
using ObsaNex.Helpers;

namespace Agent.Rdp;

/// <summary>Waits until Terminal Services list an active session of the user.</summary>
[SupportedOSPlatform("windows")]
public sealed class WtsSessionWaiter : ISessionWaiter
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);
    private readonly ITerminalServicesManager _manager;

    public WtsSessionWaiter(ITerminalServicesManager? manager = null)
    {
        _manager = manager ?? new TerminalServicesManager();
    }

    public async Task WaitForSessionAsync(UserName userName, CancellationToken cancellationToken)
    {
        while (!HasActiveSession(userName))
        {
            await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
        }
    }

    private bool HasActiveSession(UserName userName)
    {
        using var server = _manager.GetLocalServer();
        server.Open();
        return server.GetSessions().Any(s => s.ConnectionState == ConnectionState.Active
            && string.Equals(s.UserName, userName.Name, StringComparison.OrdinalIgnoreCase)
            && (string.IsNullOrEmpty(userName.Domain) || string.Equals(s.DomainName, userName.Domain, StringComparison.OrdinalIgnoreCase)));
    }
}
