using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;

namespace ObsaNex.MasterConnection.MasterConnectors;

/// <summary>
/// Master's IDP (document recognition) endpoints, called on the HttpClient MasterConnector shares,
/// so they carry its bearer token. Files go up as multipart form data; replies come back as text.
/// </summary>
public class IdpApi
{
    private const string _idpBaseUrl = "/api/IDP";

    private readonly HttpClient _httpClient;

    public IdpApi(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public Task<string> RecognizeAsync(string templateName, IFormFile file, CancellationToken cancellationToken = default)
        => PostFileAsync(_idpBaseUrl + "/recognize/" + Uri.EscapeDataString(templateName), file, cancellationToken);

    public Task<string> FilesAsync(string processName, IFormFile file, CancellationToken cancellationToken = default)
        => PostFileAsync(_idpBaseUrl + "/files/" + Uri.EscapeDataString(processName), file, cancellationToken);

    public async Task<string> GetResultItemByIdAsync(string id, CancellationToken cancellationToken = default)
    {
        using var response = await _httpClient.GetAsync(_idpBaseUrl + "/result/" + Uri.EscapeDataString(id), cancellationToken);
        return await ReadAsync(response, cancellationToken);
    }

    private async Task<string> PostFileAsync(string url, IFormFile file, CancellationToken cancellationToken)
    {
        await using var stream = file.OpenReadStream();
        var fileContent = new StreamContent(stream);
        // Sent unvalidated: 049's activities give a bare "image", which MediaTypeHeaderValue rejects.
        if (!string.IsNullOrEmpty(file.ContentType))
            fileContent.Headers.TryAddWithoutValidation("Content-Type", file.ContentType);
        using var content = new MultipartFormDataContent { { fileContent, "file", file.FileName } };
        using var response = await _httpClient.PostAsync(url, content, cancellationToken);
        return await ReadAsync(response, cancellationToken);
    }

    /// <summary>
    /// Like QueueApi, a failed status throws with the first line of the body as its message.
    /// </summary>
    private static async Task<string> ReadAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        try
        {
            response.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            throw new Exception(body.Split("\r\n")[0], e);
        }
        return body;
    }
}
