using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ObsaNex.MasterConnection.HostHub;

/// <summary>
/// Builds the agent host's connection to {MasterUri}hostHub, signed in by machine id through /token.
/// </summary>
public class HostHubConnectionFactory : HubConnectionFactory, IHostHubConnectionFactory
{
    private const string PathToHostHub = "hostHub";
    private const string PathToAccessToken = "/token";
    private readonly ILogger _logger;

    public HostHubConnectionFactory(HttpClient httpClient, IOptions<HostHubConnectionOptions> hostHubOptions, ILogger logger)
        : base(httpClient, hostHubOptions.Value.MasterUri!, hostHubOptions.Value.MachineId!)
    {
        _logger = logger;
    }

    protected override Uri GetHubUri() => new UriBuilder(InstanceUri) { Path = PathToHostHub }.Uri;

    protected override Uri GetAccessTokenUri() => new UriBuilder(InstanceUri) { Path = PathToAccessToken }.Uri;

    public IHostHubConnection GetHostHubConnection(HubConnectionOptions? hubConnectionOptions = null)
    {
        var (hubConnection, _) = GetHubConnection(hubConnectionOptions);
        return new HostHubConnection(hubConnection, InstanceUri, _logger);
    }
}
