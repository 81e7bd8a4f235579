using System.Reflection;
using EVVIVIO.RPA.Contracts.Logon;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace ObsaNex.MasterConnection.HostHub;

/// <summary>
/// Hub "hostHub": Master calls HeartBeat, StartAgent(agentId) and StopAgent(agentId) on the host, which
/// raises them as events; Disconnected is raised when the connection closes for good.
/// </summary>
public class HostHubConnection : HubConnectionWrapper, IHostHubConnection
{
    private readonly ILogger _logger;

    public HostHubConnection(HubConnection hubConnection, Uri serverUri, ILogger logger) : base(hubConnection, serverUri)
    {
        _logger = logger;
        Connection.On("HeartBeat", () => HeartBeat?.Invoke(this, EventArgs.Empty));
        Connection.On<string>("StartAgent", agentId => StartAgent?.Invoke(this, agentId));
        Connection.On<string>("StopAgent", agentId => StopAgent?.Invoke(this, agentId));
        Connection.Closed += error =>
        {
            _logger.LogWarning(error, "Host hub connection closed.");
            Disconnected?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        };
    }

    public HubConnectionState State => Connection.State;

    public event EventHandler? Disconnected;
    public event EventHandler? HeartBeat;
    public event EventHandler<string>? StartAgent;
    public event EventHandler<string>? StopAgent;

    public Task SendVersionAsync(CancellationToken cancellationToken = default)
        => Connection.InvokeAsync("SendVersion",
            (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version?.ToString(), cancellationToken);

    public Task SendClientInfo(ClientInfo clientInfo, CancellationToken cancellationToken = default)
        => Connection.InvokeAsync("UpdateClientInfo", clientInfo, cancellationToken);

    public async Task<IAgentInfo> GetAgentInfoAsync(string agentId, CancellationToken cancellationToken = default)
        => await Connection.InvokeAsync<AgentInfo>("GetAgentInfo", agentId, cancellationToken).ConfigureAwait(false);

    public Task NotifyStartAgentFailedAsync(string agentId, CancellationToken cancellationToken = default)
        => Connection.InvokeAsync("StartAgentFailed", agentId, cancellationToken);

    public Task HeartBeatAsync(CancellationToken cancellationToken = default)
        => Connection.InvokeAsync("HeartBeat", cancellationToken);

    protected override async ValueTask DisposeAsync(bool disposing)
        => await Connection.DisposeAsync().ConfigureAwait(false);
}
