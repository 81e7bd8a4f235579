using System.Net.Http.Headers;

namespace ObsaNex.Nuget;

public class HttpClientService : IHttpClientService
{
    private readonly HttpClient _client = new();
    private string? _token;

    public void SetBearerToken(string token) => _token = token;

    public void SetBaseUrl(string url) => _client.BaseAddress = new Uri(url);

    public async Task<Stream?> DownloadFileStreamAsync(string url, bool withAuthorization)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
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
