using System.Diagnostics;
using System.Runtime.Versioning;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using ObsaNex.Helpers;

namespace AgentHostService.UserSessions;

/// <summary>
/// A Linux user with running processes; Environment holds the desktop variables of one of them, the one
/// on an X display (an xrdp session's) when there is one.
/// </summary>
public sealed class LinuxUserSession : IUserSession
{
    private static readonly string[] DesktopVariables = { "DISPLAY", "XAUTHORITY", "HOME", "USER", "DBUS_SESSION_BUS_ADDRESS" };

    public LinuxUserSession(UserName userName, IReadOnlyDictionary<string, string> environment)
    {
        UserName = userName;
        Environment = DesktopVariables.Where(environment.ContainsKey).ToDictionary(v => v, v => environment[v]);
    }

    public UserName UserName { get; }

    public bool IsActive => true;

    public Process? Source { get; set; }

    public IReadOnlyDictionary<string, string> Environment { get; }
}

/// <summary>Every user that owns a running process has a session.</summary>
[SupportedOSPlatform("linux")]
public sealed class LinuxSessionService : ISessionService
{
    private readonly IRdpProcessLocator _rdpProcessLocator;

    public LinuxSessionService(IRdpProcessLocator rdpProcessLocator)
    {
        _rdpProcessLocator = rdpProcessLocator ?? throw new ArgumentNullException(nameof(rdpProcessLocator));
    }

    public Task<IUserSession[]> GetSessionsAsync(CancellationToken cancellationToken = default)
    {
        var sessions = LinuxProcesses.All()
            .GroupBy(p => p.User)
            .Select(g => new LinuxUserSession(new UserName(g.Key, string.Empty),
                g.Select(p => LinuxProcesses.Environment(p.Pid)).Where(e => e.Count > 0)
                    .OrderByDescending(e => e.ContainsKey("DISPLAY")).FirstOrDefault() ?? new Dictionary<string, string>()))
            .ToArray<IUserSession>();

        foreach (var session in sessions)
        {
            session.Source = _rdpProcessLocator.GetClientProcess(session);
        }

        return Task.FromResult(sessions);
    }
}
