// Stand-in for the Master orchestrator's agent hub (not rebuilt): agents sign in by their id (/token),
// take Master's requests and stops, and report how the robot they were given started, logged and ended.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;

namespace MasterStandIn;

/// <summary>The connected agents (id → connection) and what they have reported, oldest first.</summary>
public class AgentState
{
    public ConcurrentDictionary<string, string> Connections { get; } = new();
    public ConcurrentQueue<(string AgentId, string Report, string? Text)> Reports { get; } = new();
}

public class AgentHub(AgentState state) : Hub
{
    private string AgentId => Context.User!.Identity!.Name!;

    public override Task OnConnectedAsync()
    {
        state.Connections[AgentId] = Context.ConnectionId;
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        state.Connections.TryRemove(new KeyValuePair<string, string>(AgentId, Context.ConnectionId));
        return base.OnDisconnectedAsync(exception);
    }

    public void RobotStarted() => Report(nameof(RobotStarted), null);

    public void RobotLog(DateTime dateTime, string? level, string? message) => Report(nameof(RobotLog), $"{level}: {message}");

    /// <summary>The parameters are the robot's final variables (038's FinishedScriptParameters as JSON).</summary>
    public void RobotFinished(string? parameters) => Report(nameof(RobotFinished), parameters);

    public void RobotFailed(string? error) => Report(nameof(RobotFailed), error);

    public void RobotStopped() => Report(nameof(RobotStopped), null);

    private void Report(string report, string? text) => state.Reports.Enqueue((AgentId, report, text));
}
