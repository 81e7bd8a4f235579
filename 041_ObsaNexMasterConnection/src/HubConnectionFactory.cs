using System.Net.Http;
using Microsoft.AspNetCore.SignalR.Client;
using ObsaNex.Helpers.Types;

namespace ObsaNex.MasterConnection;

/// <summary>
/// Base for factories that build a hub connection signed in by machine id rather than by login.
/// Subclasses supply the hub and token endpoints.
/// </summary>
public abstract class HubConnectionFactory
{
    private static readonly IRetryPolicy DefaultRetryPolicy = new HubConnectionRetryPolicy(TimeSpan.FromSeconds(5), TimeSpan.MaxValue);
    private readonly HttpClient _httpClient;
    private readonly string _machineId;

    protected HubConnectionFactory(HttpClient httpClient, Uri instanceUri, string machineId)
    {
        if (instanceUri is not { IsAbsoluteUri: true })
            throw new ArgumentException("'" + nameof(instanceUri) + "' cannot be null or relative.", nameof(instanceUri));
        ArgumentException.ThrowIfNullOrEmpty(machineId);
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        InstanceUri = instanceUri;
        _machineId = machineId;
    }

    public Uri InstanceUri { get; }

    protected abstract Uri GetHubUri();

    protected abstract Uri GetAccessTokenUri();

    protected (HubConnection Connection, IAccessToken AccessToken) GetHubConnection(HubConnectionOptions? hubConnectionOptions)
    {
        hubConnectionOptions ??= new HubConnectionOptions();

        var accessToken = new MasterAccessTokenByMachineId(_httpClient, GetAccessTokenUri(), _machineId);
        var hubConnection = new HubConnectionBuilder()
            .WithUrl(GetHubUri(), options =>
            {
                if (hubConnectionOptions.UseWebSockets)
                {
                    options.SkipNegotiation = true;
                    options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                }
                options.AccessTokenProvider = async () =>
                {
                    if (!accessToken.IsInitialized)
                        await accessToken.RefreshAsync();
                    return accessToken.Value;
                };
            })
            .WithAutomaticReconnect(DefaultRetryPolicy)
            .Build();

        // A restarted Master no longer takes the token it issued before, so each reconnect fetches a new one.
        hubConnection.Reconnecting += _ =>
        {
            accessToken.Deinitialize();
            return Task.CompletedTask;
        };
        hubConnection.ServerTimeout = hubConnectionOptions.ServerTimeout;
        hubConnection.KeepAliveInterval = hubConnectionOptions.KeepAliveInterval;

        return (hubConnection, accessToken);
    }
}
