using System.Diagnostics;
using System.Runtime.Versioning;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using Cassia;
using ObsaNex.Helpers;

namespace AgentHostService.UserSessions;

/// <summary>A Windows Terminal Services session with a user.</summary>
public sealed class CassiaUserSession : IUserSession
{
    public CassiaUserSession(int sessionId, UserName userName, bool isActive)
    {
        SessionId = sessionId;
        UserName = userName;
        IsActive = isActive;
    }

    public int SessionId { get; }

    public UserName UserName { get; }

    public bool IsActive { get; }

    public Process? Source { get; set; }
}

/// <summary>The sessions of this machine that have a user, each with the RDP client process that holds it.</summary>
[SupportedOSPlatform("windows")]
public sealed class CassiaSessionService : ISessionService
{
    private readonly ITerminalServicesManager _manager;
    private readonly IRdpProcessLocator _rdpProcessLocator;

    public CassiaSessionService(ITerminalServicesManager manager, IRdpProcessLocator rdpProcessLocator)
    {
        _manager = manager ?? throw new ArgumentNullException(nameof(manager));
        _rdpProcessLocator = rdpProcessLocator ?? throw new ArgumentNullException(nameof(rdpProcessLocator));
    }

    public Task<IUserSession[]> GetSessionsAsync(CancellationToken cancellationToken = default)
    {
        using var server = _manager.GetLocalServer();
        server.Open();
        var sessions = server.GetSessions()
            .Where(s => !string.IsNullOrEmpty(s.UserName))
            .Select(s => new CassiaUserSession(s.SessionId, new UserName(s.UserName, s.DomainName ?? string.Empty), s.ConnectionState == ConnectionState.Active))
            .ToArray<IUserSession>();

        foreach (var session in sessions)
        {
            session.Source = _rdpProcessLocator.GetClientProcess(session);
        }

        return Task.FromResult(sessions);
    }
}
