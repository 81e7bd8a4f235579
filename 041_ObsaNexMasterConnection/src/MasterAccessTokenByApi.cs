/*
 * Supplies the token request for the base class. Each refresh is a POST of the stored user name
 * and password as JSON to the fixed URI given at construction.
 */
using System.Text;
using System.Text.Json;

namespace ObsaNex.MasterConnection;

internal class MasterAccessTokenByApi : MasterAccessTokenBase
{
    private readonly Uri _apiRequestUri;
    private readonly string _userName;
    private readonly string _password;

    internal MasterAccessTokenByApi(
        HttpClient httpClient,
        Uri apiRequestUri,
        string userName,
        string password)
    : base(httpClient)
    {
        _apiRequestUri = apiRequestUri;
        _userName = userName;
        _password = password;
    }

    protected override HttpRequestMessage GetAccessTokenRequestMessage()
    {
        // With default serializer options the names keep their casing, giving
        // {"Login":"…","Password":"…"}.
        var credentials = new { Login = _userName, Password = _password };
        var json = JsonSerializer.Serialize(credentials);
        return new HttpRequestMessage(HttpMethod.Post, _apiRequestUri)
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
    }
}
