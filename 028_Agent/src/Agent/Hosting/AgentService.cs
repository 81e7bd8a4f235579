using Agent.Hosting.Options;
using Agent.Hosting.Processes;
using Agent.Hosting.UserSessions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ObsaNex.MasterConnection.Credentials;

namespace Agent.Hosting;

/// <summary>
/// Logs the agent's user on (unless a session of the user is active) and starts the agent program in
/// that session.
/// </summary>
public class AgentService : IAgentService
{
    private readonly IUserService _userService;
    private readonly IAgentProcessService _processService;
    protected readonly ILogger<AgentService> _logger;

    public AgentService(
        IUserService userService,
        IAgentProcessService processService,
        IOptions<RdpUserServiceOptions> rdpServiceOptions,
        ILogger<AgentService> logger)
    {
        _userService = userService ?? throw new ArgumentNullException(nameof(userService));
        _processService = processService ?? throw new ArgumentNullException(nameof(processService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public virtual async Task<IAgent> StartAgentAsync(AgentCredentials agentCredentials, UserCredentials userCredentials, CancellationToken cancellationToken = default)
    {
        var session = _userService.FindSession(userCredentials.UserName);
        if (session is null || !session.IsActive)
        {
            _logger.LogInformation("Logging on {User} over RDP.", userCredentials.UserName.Name);
            session = await _userService.LogOnAsync(userCredentials.UserName, userCredentials.Password, cancellationToken).ConfigureAwait(false);
        }

        return _processService.StartAgent(session, agentCredentials);
    }

    public virtual Task<IAgent[]> GetAgentsAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(_processService.GetAgents());
}
