/*
 * Builds the client side of a connection to one server: an HttpClient based at the given URI and a
 * SignalR hub at that URI's runnerHub path. The hub's access-token provider signs in with the
 * stored login and password through RequestTokenAsync whenever the cached JWT is absent or close
 * to expiry. ConnectAsync starts the hub over WebSockets without negotiation and, if that fails,
 * rebuilds it with negotiation and tries once more. Both paths read the server version over HTTP
 * with the current bearer token.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObsaNex.MasterConnection.Helpers;

namespace ObsaNex.MasterConnection.MasterConnectors;

/// <summary>
/// Holds one HttpClient that is shared by MasterApi, IdpApi, QueueApi and ProjectApi, plus the hub connection
/// that signs in with the same login and password.
/// </summary>
public class MasterConnector
{
    /// <summary>
    /// ConnectAsync replaces this with a new source before it starts the hub, so the source made in
    /// the constructor never reaches StartAsync; the cached token below has to be refreshed
    /// together with it.
    /// </summary>
    public CancellationTokenSource ConnectionCancellationTokenSource { get; set; }
    /// <summary>
    /// Parsed JWT from the last successful sign-in; the hub token provider and
    /// GetMasterVersionAsync use its raw text, and a failed sign-in keeps the previous value.
    /// </summary>
    private JwtSecurityToken _token;
    private string _login;
    private string _password;
    private HttpClient _httpClient;
    private CancellationToken _connectionCancellationToken;
    /// <summary>
    /// Order matters: Uri is assigned before GetHubConnection because the hub URL is built from it
    /// there, while MasterApi can come later because the token provider calls it only once the hub
    /// starts.
    /// </summary>
    public MasterConnector(Uri uri, string login, string password)
    {
        // use if we want to check webapi messages
         _httpClient = new HttpClient(new HttpClientDiagnosticsHandler(new HttpClientHandler()))
         {
             BaseAddress = uri
         };
                
        Uri = uri;
        _login = login;
        _password = password;

        HubConnection = GetHubConnection(true);

        MasterApi = Refit.RestService.For<IMasterApi>(_httpClient);
        IdpApi = new IdpApi(_httpClient);
        QueueApi = new QueueApi(_httpClient);
        ProjectApi = new ProjectApi(_httpClient);
        ConnectionCancellationTokenSource = new CancellationTokenSource();
        _connectionCancellationToken = ConnectionCancellationTokenSource.Token;
    }

    public IMasterApi MasterApi { get; }
    public IdpApi IdpApi { get; }
    public QueueApi QueueApi { get; }
    public ProjectApi ProjectApi { get; }
    public Uri Uri { get; }
    public Version MasterVersion { get; private set; }

    public string AccessToken { get; private set; }

    public HubConnection HubConnection { get; private set; }

    /// <summary>
    /// Builds a new, unstarted connection on each call, so a previous one must be disposed by the
    /// caller. With isWebSocketConnection true it skips negotiation and uses only WebSockets; with
    /// false the client negotiates its transport.
    /// </summary>
    public HubConnection GetHubConnection(bool isWebSocketConnection)
    {
        var connection = new HubConnectionBuilder()
                         .WithUrl(Uri.OriginalString + "runnerHub", options =>
                         {
                             if (isWebSocketConnection)
                             {
                                 options.SkipNegotiation = true;
                                 options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
                             }
                             options.AccessTokenProvider = async () =>
                             {
                                 // Refreshes when no token is cached, its text is empty or it
                                 // expires within a minute. Example: a token valid until T is
                                 // reused until T minus 60 seconds and replaced at the first
                                 // connect or reconnect after that. Sign-in errors are swallowed,
                                 // so the provider returns the old raw token or null.
                                 if (_token == null || string.IsNullOrEmpty(_token.ToString()) || _token.ValidTo.AddMinutes(-1) < DateTime.UtcNow)
                                 {
                                     try
                                     {
                                         await RequestTokenAsync();
                                     }
                                     catch
                                     {
                                     }
                                 }

                                 return _token?.RawData;
                             };
                         })
                         .WithAutomaticReconnect()
                         .Build();
        
        // The server timeout is twice the keep-alive interval; both are set on this connection
        // before it starts.
        connection.ServerTimeout = TimeSpan.FromSeconds(50);
        connection.KeepAliveInterval = TimeSpan.FromSeconds(25);

        return connection;
    }

    /// <summary>
    /// Signs in by posting the login and password as an anonymous object and parsing the reply as
    /// JSON. When access_token is present it becomes AccessToken and is decoded into _token for its
    /// expiry; when it is absent, AccessToken is cleared but _token keeps the last token. A reply
    /// that is not JSON makes JObject.Parse throw to the caller.
    /// </summary>
    public async Task RequestTokenAsync()
    {
        var passwordAccessTokenRequest = new { username = _login, password = _password };
                
        string content= await MasterApi.RequestTokenAsync(passwordAccessTokenRequest);
                
        var jsonDoc = JObject.Parse(content);
        var access_token = jsonDoc["access_token"];
        if (access_token != null)
        {
            AccessToken = access_token.ToString();
            JwtSecurityTokenHandler jwtHandler = new JwtSecurityTokenHandler();
            _token = jwtHandler.ReadJwtToken(AccessToken);
        }
        else
            AccessToken = null;
    }

    /// <summary>
    /// Does nothing when there is no hub connection. A fresh token source is created first, and
    /// both attempts use its token.
    /// </summary>
    public async Task ConnectAsync()
    {
        if (HubConnection != null)
        {
            string version;
            try
            {
                ConnectionCancellationTokenSource = new CancellationTokenSource();
                _connectionCancellationToken = ConnectionCancellationTokenSource.Token;
                await HubConnection.StartAsync(_connectionCancellationToken).ConfigureAwait(false);
                version = await GetMasterVersionAsync();
                // GetMasterVersionAsync returns an empty string on failure, and new Version then
                // throws, so an unreadable version also sends control to the fallback below.
                MasterVersion = new Version(version);
            }
            catch (Exception e)
            {
                // Fallback: the failed connection is disposed and replaced by a negotiating one,
                // and the version is read before the start. Any exception here, a bad version
                // included, reaches the caller.
                await HubConnection.DisposeAsync().ConfigureAwait(false);
                HubConnection = GetHubConnection(false);
                version = await GetMasterVersionAsync();
                MasterVersion = new Version(version);
                await HubConnection.StartAsync(_connectionCancellationToken).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Stops the hub but keeps the object, so ConnectAsync can start it again.
    /// </summary>
    public async Task DisconnectAsync(CancellationToken cancellationToken = new())
    {
        if (HubConnection != null)
        {
            await HubConnection.StopAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns null when there is no hub or the server sends an empty string; otherwise the JSON is
    /// deserialized into the license object, and hub errors propagate.
    /// </summary>
    public async Task<global::QLicense.CompetitveLicense> LockLicenseAsync()
    {
        global::QLicense.CompetitveLicense license = null;
        if (HubConnection == null)
            return license;

        var json = await HubConnection.InvokeAsync<string>("GetLicense");
        if (string.IsNullOrEmpty(json))
            return license;

        license = JsonConvert.DeserializeObject<global::QLicense.CompetitveLicense>(json);

        return license;
    }

    /// <summary>
    /// Skips the call when the license, its key or the hub is absent; only the key is sent.
    /// </summary>
    public async Task UnlockLicenseAsync(global::QLicense.CompetitveLicense license)
    {
        if (string.IsNullOrEmpty(license?.Key) || HubConnection == null)
            return;

        await HubConnection.InvokeAsync("UnlockLicense", license.Key);
    }

    public async Task<string> GetMasterVersionAsync()
    {
        // Sets the header on the shared HttpClient, so every API wrapper sends this token from now
        // on; before any sign-in the header carries no token.
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token?.RawData);
        try
        {
            return await MasterApi.GetMasterVersionAsync().ConfigureAwait(false);
        }
        catch {}
        // Any failure, HTTP or deserialization, gives an empty string instead of an exception.
        return string.Empty;
    }
}
