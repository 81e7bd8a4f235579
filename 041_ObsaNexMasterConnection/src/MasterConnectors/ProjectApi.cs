using System.Net.Http.Headers;
using VALVINOR.Master.Templates;

namespace ObsaNex.MasterConnection.MasterConnectors;

/// <summary>
/// Project uploads: the routes and query parameters of IMasterApi's UploadProject/UploadProjectVersionAsync, with the
/// project archive sent as the multipart form file "file" (the Refit methods carry no file). Template uploads go the same way.
/// </summary>
public class ProjectApi
{
    private readonly HttpClient _httpClient;

    public ProjectApi(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>Uploads a new project; returns the server's reply (the new project's id as JSON).</summary>
    public Task<string> UploadProjectAsync(string entryPoint, string name, string description, string version, string archiveFilePath,
        CancellationToken cancellationToken = default) =>
        PostAsync($"/api/Projects?entryPoint={Uri.EscapeDataString(entryPoint)}&name={Uri.EscapeDataString(name)}"
                  + $"&description={Uri.EscapeDataString(description ?? string.Empty)}&version={Uri.EscapeDataString(version)}",
            archiveFilePath, cancellationToken);

    /// <summary>Uploads a new version of an existing project.</summary>
    public Task<string> UploadProjectVersionAsync(int projectId, string entryPoint, string version, string description, bool? isActual,
        string archiveFilePath, CancellationToken cancellationToken = default) =>
        PostAsync($"/api/Projects/{projectId}/versions?entryPoint={Uri.EscapeDataString(entryPoint)}&version={Uri.EscapeDataString(version)}"
                  + $"&description={Uri.EscapeDataString(description ?? string.Empty)}" + (isActual is { } actual ? $"&isActual={actual}" : string.Empty),
            archiveFilePath, cancellationToken);

    /// <summary>Uploads a new script or project template; fileName is the archive's name on the server.</summary>
    public Task<string> UploadTemplateAsync(string name, TemplateType templateType, string description, string version, string fileName,
        string archiveFilePath, CancellationToken cancellationToken = default) =>
        PostAsync($"/api/Templates?name={Uri.EscapeDataString(name)}&templateType={templateType}"
                  + $"&description={Uri.EscapeDataString(description ?? string.Empty)}&version={Uri.EscapeDataString(version)}",
            archiveFilePath, cancellationToken, fileName);

    /// <summary>Uploads a new version of an existing template.</summary>
    public Task<string> UploadTemplateVersionAsync(int templateId, string version, string description, bool isActual, string fileName,
        string archiveFilePath, CancellationToken cancellationToken = default) =>
        PostAsync($"/api/Templates/{templateId}/versions?version={Uri.EscapeDataString(version)}"
                  + $"&description={Uri.EscapeDataString(description ?? string.Empty)}&isActual={isActual}",
            archiveFilePath, cancellationToken, fileName);

    /// <summary>A failed reply throws HttpRequestException with the first line of the server's reply as its message.</summary>
    private async Task<string> PostAsync(string uri, string archiveFilePath, CancellationToken cancellationToken, string fileName = null)
    {
        await using var stream = File.OpenRead(archiveFilePath);
        using var file = new StreamContent(stream);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        using var content = new MultipartFormDataContent { { file, "file", fileName ?? Path.GetFileName(archiveFilePath) } };
        using var response = await _httpClient.PostAsync(uri, content, cancellationToken);
        var responseData = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException(responseData.Split("\r\n")[0], null, response.StatusCode);

        return responseData;
    }
}
