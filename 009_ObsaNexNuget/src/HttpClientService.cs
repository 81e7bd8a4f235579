using System.Net.Http.Headers;

namespace ObsaNex.Nuget;

public class HttpClientService : IHttpClientService
{
    private readonly HttpClient _client = new();
    private string? _token;
    private Uri? _baseUrl;

    public void SetBearerToken(string token) => _token = token;

    // Kept here, not in HttpClient.BaseAddress, which cannot change once a request was sent (icons, a later Master).
    public void SetBaseUrl(string url) => _baseUrl = new Uri(url);

    public async Task<Stream?> DownloadFileStreamAsync(string url, bool withAuthorization)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, _baseUrl == null ? new Uri(url, UriKind.RelativeOrAbsolute) : new Uri(_baseUrl, url));
        if (withAuthorization && !string.IsNullOrEmpty(_token))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
        }

        try
        {
            var response = await _client.SendAsync(request);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }
        catch (HttpRequestException)
        {
            return null;
        }
    }
}
