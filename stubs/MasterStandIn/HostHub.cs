// Stand-in for the Master orchestrator's host hub (not rebuilt): agent hosts sign in by machine id
// and report version, machine info and heartbeats; Master tells them to start and stop the agents
// it holds, hands out each agent's account and records start failures.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace MasterStandIn;

public record AgentEntry(string Id, string Login, string Password);

/// <summary>What the agent hosts have told this server.</summary>
public class HostState
{
    public ConcurrentDictionary<string, string?> Versions { get; } = new();
    public ConcurrentDictionary<string, JsonElement> ClientInfo { get; } = new();
    public ConcurrentQueue<string> AgentInfoRequests { get; } = new();
    public ConcurrentQueue<string> StartFailures { get; } = new();
    public int HeartBeats;
}

public class HostHub(Store store, HostState state) : Hub
{
    public void SendVersion(string? version) => state.Versions[Context.UserIdentifier ?? Context.ConnectionId] = version;

    public void UpdateClientInfo(JsonElement clientInfo) => state.ClientInfo[Context.UserIdentifier ?? Context.ConnectionId] = clientInfo;

    public AgentEntry GetAgentInfo(string agentId)
    {
        state.AgentInfoRequests.Enqueue(agentId);
        return store.Agents.TryGetValue(agentId, out var agent) ? agent : throw new HubException($"Agent {agentId} not found.");
    }

    public void StartAgentFailed(string agentId) => state.StartFailures.Enqueue(agentId);

    public void HeartBeat() => Interlocked.Increment(ref state.HeartBeats);
}
