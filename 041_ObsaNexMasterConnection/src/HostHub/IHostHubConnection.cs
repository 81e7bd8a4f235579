using EVVIVIO.RPA.Contracts.Logon;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using Microsoft.AspNetCore.SignalR.Client;

namespace ObsaNex.MasterConnection.HostHub;

/// <summary>
/// The agent host's link to Master: Master asks it to start and stop agents and checks it is alive.
/// </summary>
public interface IHostHubConnection : IAsyncDisposable
{
    event EventHandler? Disconnected;
    event EventHandler? HeartBeat;
    event EventHandler<string>? StartAgent;
    event EventHandler<string>? StopAgent;

    Uri ServerUri { get; }
    HubConnectionState State { get; }

    Task StartAsync(CancellationToken cancellationToken = default);
    Task StopAsync(CancellationToken cancellationToken = default);
    Task SendVersionAsync(CancellationToken cancellationToken = default);
    Task SendClientInfo(ClientInfo clientInfo, CancellationToken cancellationToken = default);
    Task<IAgentInfo> GetAgentInfoAsync(string agentId, CancellationToken cancellationToken = default);
    Task NotifyStartAgentFailedAsync(string agentId, CancellationToken cancellationToken = default);
    Task HeartBeatAsync(CancellationToken cancellationToken = default);
}

public interface IHostHubConnectionFactory
{
    IHostHubConnection GetHostHubConnection(HubConnectionOptions? hubConnectionOptions = null);
}
