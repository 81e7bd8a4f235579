using Agent.Hosting;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using ObsaNex.Helpers;

namespace AgentHostService.UserSessions;

/// <summary>Waits until the session service lists a session of the user (on Linux: a process of the user runs).</summary>
public sealed class UserProcessSessionWaiter : ISessionWaiter
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);
    private readonly ISessionService _sessionService;

    public UserProcessSessionWaiter(ISessionService sessionService)
    {
        _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
    }

    public async Task WaitForSessionAsync(UserName userName, CancellationToken cancellationToken)
    {
        while (!(await _sessionService.GetSessionsAsync(cancellationToken).ConfigureAwait(false)).Any(s => s.UserName == userName))
        {
            await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
        }
    }
}
