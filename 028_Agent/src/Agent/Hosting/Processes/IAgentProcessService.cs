using Agent.Rdp;

namespace Agent.Hosting.Processes;

/// <summary>Starts the agent program in a user session and finds the running ones.</summary>
public interface IAgentProcessService
{
    IAgent StartAgent(IUserSession session, AgentCredentials agentCredentials);

    IAgent[] GetAgents();
}
