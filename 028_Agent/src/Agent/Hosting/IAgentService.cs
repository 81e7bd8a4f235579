using Agent.Hosting.Processes;
using ObsaNex.MasterConnection.Credentials;

namespace Agent.Hosting;

/// <summary>Starts agents under their users and lists the running ones.</summary>
public interface IAgentService
{
    Task<IAgent> StartAgentAsync(AgentCredentials agentCredentials, UserCredentials userCredentials, CancellationToken cancellationToken = default);

    Task<IAgent[]> GetAgentsAsync(CancellationToken cancellationToken = default);
}
