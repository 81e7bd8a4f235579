using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Agent.Hosting.Processes;

/// <summary>
/// Logs an agent program that ends without being asked to (its exit code is the failure), and stops
/// agents on request: a polite close first, then a kill after <see cref="ShutdownTimeout"/>.
/// </summary>
public sealed class AgentProcessMonitor : IAgentProcessMonitor
{
    private readonly ConcurrentDictionary<int, IAgent> _agents = new();
    private readonly ILogger<AgentProcessMonitor> _logger;

    public AgentProcessMonitor(ILogger<AgentProcessMonitor> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public TimeSpan ShutdownTimeout { get; set; } = TimeSpan.FromSeconds(10);

    public void AddAgentsForMonitoring(IEnumerable<IAgent> agents)
    {
        foreach (var agent in agents)
        {
            var process = agent.Process;
            if (!_agents.TryAdd(process.Id, agent))
            {
                continue;
            }

            process.EnableRaisingEvents = true;
            process.Exited += (_, _) =>
            {
                // An agent taken off monitoring before it ended was stopped on purpose.
                if (_agents.TryRemove(process.Id, out _))
                {
                    _logger.LogWarning("Agent of {User} (process {ProcessId}) exited with code {ExitCode}.",
                        agent.UserName.Name, process.Id, process.ExitCode);
                }
            };

            if (process.HasExited)
            {
                _agents.TryRemove(process.Id, out _);
            }
        }
    }

    public async Task ShutdownAndStopMonitoringAsync(IAgent agent)
    {
        _agents.TryRemove(agent.Process.Id, out _);
        var process = agent.Process;
        if (process.HasExited)
        {
            return;
        }

        // Windows agents close their main window; elsewhere (or with no window) the process is killed.
        if (!OperatingSystem.IsWindows() || !process.CloseMainWindow())
        {
            process.Kill(entireProcessTree: true);
        }

        using var timeout = new CancellationTokenSource(ShutdownTimeout);
        try
        {
            await process.WaitForExitAsync(timeout.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            process.Kill(entireProcessTree: true);
        }

        _logger.LogInformation("Agent of {User} stopped.", agent.UserName.Name);
    }
}
