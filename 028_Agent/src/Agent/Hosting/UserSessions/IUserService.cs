using Agent.Rdp;
using ObsaNex.Helpers;

namespace Agent.Hosting.UserSessions;

/// <summary>Logs users on and lists their sessions.</summary>
public interface IUserService
{
    Task<IUserSession> LogOnAsync(UserName userName, string password, CancellationToken cancellationToken = default);

    IEnumerable<IUserSession> EnumerateSessions();
}

/// <summary>Lists the user sessions of this machine.</summary>
public interface ISessionService
{
    Task<IUserSession[]> GetSessionsAsync(CancellationToken cancellationToken = default);
}

public static class UserServiceExtensions
{
    /// <summary>The first session of the user, or null.</summary>
    public static IUserSession? FindSession(this IUserService userService, UserName userName)
        => userService.EnumerateSessions().FirstOrDefault(s => s.UserName == userName);
}
