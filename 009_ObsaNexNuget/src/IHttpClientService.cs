namespace ObsaNex.Nuget;

/// <summary> HTTP access to Master for dependency downloads. </summary>
public interface IHttpClientService
{
    void SetBearerToken(string token);

    void SetBaseUrl(string url);

    /// <returns>The response body, or null when the request failed.</returns>
    Task<Stream?> DownloadFileStreamAsync(string url, bool withAuthorization);
}
