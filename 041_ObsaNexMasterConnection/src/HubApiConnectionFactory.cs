/*
 * Builds SignalR hub connections to a server instance given by an absolute URI, using a user name
 * and password to obtain bearer tokens. Subclasses supply the hub and token endpoint URIs.
 * GetHubConnection pairs each new connection with its own token object. The connection's token
 * provider fills that object on first use. A feature flag decides whether automatic reconnect uses
 * the shared retry policy or makes no attempts.
 */
using Microsoft.AspNetCore.SignalR.Client;
using ObsaNex.Helpers.Types;
using CodeContractor;
using CodeContractor.FeatureManagement;

namespace ObsaNex.MasterConnection;

public abstract class HubApiConnectionFactory
{
    private static readonly IRetryPolicy DefaultRetryPolicy = new HubConnectionRetryPolicy(TimeSpan.FromSeconds(5), TimeSpan.MaxValue);
    private readonly HttpClient _httpClient;

    protected abstract Uri GetHubUri();

    protected abstract Uri GetAccessTokenUri();

    protected HubApiConnectionFactory(HttpClient httpClient, Uri instanceUri, string userName, string password)
    {
        // One property pattern rejects both a null and a relative URI.
        if (instanceUri is not { IsAbsoluteUri: true })
            throw new ArgumentException("'" + nameof(instanceUri) + "' cannot be null or relative.", nameof(instanceUri));
        // Only the user name must be non-empty; the password is stored unchecked.
        ArgumentException.ThrowIfNullOrEmpty(userName);
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        InstanceUri = instanceUri;
        UserName = userName;
        Password = password;
    }

    public Uri InstanceUri { get; }

    public string UserName { get; }

    public string Password { get; }

    /// <summary>
    /// Each call creates a new token object. It is returned with the connection, so the caller
    /// holds the same instance that the token provider reads.
    /// </summary>
    protected (HubConnection Connection, IAccessToken AccessToken) GetHubConnection(HubConnectionOptions? hubConnectionOptions)
    {
        // A null options object falls back to defaults.
        hubConnectionOptions ??= new HubConnectionOptions();

        var accessToken = new MasterAccessTokenByApi(_httpClient, GetAccessTokenUri(), UserName, Password);
        var builder = new HubConnectionBuilder()
            .WithUrl(GetHubUri(), options =>
            {
                if (hubConnectionOptions.UseWebSockets)
                {
                    // SignalR only allows skipping negotiation when WebSockets is the sole
                    // transport, so both settings are changed together.
                    options.SkipNegotiation = true;
                    options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                }

                // SignalR calls this on connect and on each reconnect. A token is fetched only
                // when none is held. After that the cached value is returned as is, because
                // nothing here checks ValidTo.
                options.AccessTokenProvider = async () =>
                {
                    if (!accessToken.IsInitialized)
                        await accessToken.RefreshAsync();

                    return accessToken.Value;
                };
            });

        // An empty delay array keeps automatic reconnect configured but with zero retry attempts.
        if (CodeContractor.FeatureManagement.RpaFeatureManager.Default.IsEnabled(Features.SignalR_DisableAutomaticReconnect))
            builder = builder.WithAutomaticReconnect(Array.Empty<TimeSpan>());
        else
            builder = builder.WithAutomaticReconnect(DefaultRetryPolicy);

        var hubConnection = builder.Build();

        // These timeouts belong to the built HubConnection, not the builder, so they are set after
        // Build.
        hubConnection.ServerTimeout = hubConnectionOptions.ServerTimeout;
        hubConnection.KeepAliveInterval = hubConnectionOptions.KeepAliveInterval;

        return (hubConnection, accessToken);
    }

    /// <summary>
    /// Produces a POST to the token URI with a body of the form {"Login":…,"Password":…}.
    /// </summary>
    protected virtual HttpRequestMessage GetAccessTokenRequestMessage()
    {
        var url = GetAccessTokenUri();
        var credentials = new { Login = UserName, Password };
        var json = System.Text.Json.JsonSerializer.Serialize(credentials);

        return new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json")
        };
    }
}
