using System.Diagnostics;
using System.Runtime.Versioning;
using Agent.Hosting;
using Agent.Hosting.Options;
using Agent.Hosting.Processes;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using AgentHostService.UserSessions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ObsaNex.Helpers;
using ObsaNex.MasterConnection.Credentials;

namespace AgentHostService;

/// <summary>
/// Linux agents: a user with no session is logged on over RDP (xrdp on 127.0.0.1:3389), then the agent
/// program runs as that user with the session's desktop variables and `connect -u MASTER -a AGENT`.
/// </summary>
[SupportedOSPlatform("linux")]
public sealed class LinuxAgentService : IAgentService
{
    private readonly IRdpClientFactory _rdpClientFactory;
    private readonly ISessionService _sessionService;
    private readonly IOptions<AgentProcessOptions> _processOptions;
    private readonly ILogger<LinuxAgentService> _logger;

    public LinuxAgentService(IRdpClientFactory rdpClientFactory, ISessionService sessionService, IOptions<AgentProcessOptions> processOptions, ILogger<LinuxAgentService> logger)
    {
        _rdpClientFactory = rdpClientFactory ?? throw new ArgumentNullException(nameof(rdpClientFactory));
        _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
        _processOptions = processOptions ?? throw new ArgumentNullException(nameof(processOptions));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    private string ExecutablePath => _processOptions.Value.ExecutablePath
        ?? throw new InvalidOperationException("No agent executable is configured (AgentProcess:ExecutablePath, --agent-path).");

    public async Task<IAgent> StartAgentAsync(AgentCredentials agentCredentials, UserCredentials userCredentials, CancellationToken cancellationToken = default)
    {
        var userName = userCredentials.UserName;
        var session = await FindSessionAsync(userName, cancellationToken).ConfigureAwait(false);
        if (session is null)
        {
            _logger.LogInformation("Logging on {User} over RDP.", userName.Name);
            var client = _rdpClientFactory.CreateClient();
            await client.ConnectAsync(new RdpConnectionOptions
            {
                UserName = userName,
                Password = userCredentials.Password,
                Host = "127.0.0.1",
                Port = 3389,
                DesktopWidth = 1920,
                DesktopHeight = 1080
            }, cancellationToken).ConfigureAwait(false);

            session = await FindSessionAsync(userName, cancellationToken).ConfigureAwait(false)
                ?? throw new InvalidOperationException($"Unable to find a session (user name: {userName.Name})");
            session.Source = client.Process;
        }

        var startInfo = new ProcessStartInfo(ExecutablePath) { UseShellExecute = false };
        foreach (var argument in new[] { "connect", "-u", agentCredentials.Uri.ToString(), "-a", agentCredentials.AgentId })
        {
            startInfo.ArgumentList.Add(argument);
        }
        if (session is LinuxUserSession linuxSession)
        {
            foreach (var (name, value) in linuxSession.Environment)
            {
                startInfo.Environment[name] = value;
            }
        }
        // Another user's agent is started under that user's id (the host runs as root).
        if (userName.Name != Environment.UserName)
        {
            startInfo.UserName = userName.Name;
        }

        var process = Process.Start(startInfo) ?? throw new InvalidOperationException($"Unable to start {startInfo.FileName}.");
        _logger.LogInformation("Agent program of {User} started (process {ProcessId}).", userName.Name, process.Id);
        return new AgentProcess(userName, process);
    }

    /// <summary>Running processes of the agent program, with their owners.</summary>
    public Task<IAgent[]> GetAgentsAsync(CancellationToken cancellationToken = default)
    {
        var path = _processOptions.Value.ExecutablePath;
        var agents = new List<IAgent>();
        if (path is not null)
        {
            foreach (var (pid, user) in LinuxProcesses.All())
            {
                // A script agent runs under its interpreter, so its path is the second argument.
                if (LinuxProcesses.CommandLine(pid).Take(2).Contains(path))
                {
                    try
                    {
                        agents.Add(new AgentProcess(new UserName(user, string.Empty), Process.GetProcessById(pid)));
                    }
                    catch (ArgumentException)
                    {
                        // The process has ended meanwhile.
                    }
                }
            }
        }

        return Task.FromResult(agents.ToArray());
    }

    private async Task<IUserSession?> FindSessionAsync(UserName userName, CancellationToken cancellationToken)
        => (await _sessionService.GetSessionsAsync(cancellationToken).ConfigureAwait(false))
            .FirstOrDefault(s => s.UserName == userName);
}
