namespace Agent.Hosting.Processes;

/// <summary>Watches running agents and stops them on request.</summary>
public interface IAgentProcessMonitor
{
    void AddAgentsForMonitoring(IEnumerable<IAgent> agents);

    Task ShutdownAndStopMonitoringAsync(IAgent agent);
}
