using Microsoft.AspNetCore.Builder;
using ObsaNex.MasterConnection.MasterConnectors;
using Xunit;

namespace MasterConnection.Tests;

/// <summary>Studio's publishing path: a project archive uploaded as a new project, then as a new version of it.</summary>
public sealed class ProjectUploadTests : IAsyncLifetime
{
    private WebApplication _master = null!;
    private string _archive = null!;

    public async Task InitializeAsync()
    {
        _master = MasterStandIn.StandInServer.Build(new[] { "--urls=http://127.0.0.1:0" });
        await _master.StartAsync();
        _archive = Path.GetTempFileName();
        await File.WriteAllTextAsync(_archive, "project archive");
    }

    public async Task DisposeAsync()
    {
        File.Delete(_archive);
        await _master.DisposeAsync();
    }

    [Fact]
    public async Task UploadNewProject_ThenVersion_IsListedAndDownloadable()
    {
        var connector = new MasterConnector(new Uri(_master.Urls.First() + "/"), "admin", "admin");
        await connector.ConnectAsync();

        var reply = await connector.ProjectApi.UploadProjectAsync("Main.pix", "Invoices", "first", "1.0.0", _archive);
        var id = System.Text.Json.JsonDocument.Parse(reply).RootElement.GetProperty("id").GetInt32();
        await connector.ProjectApi.UploadProjectVersionAsync(id, "Main.pix", "1.1.0", "second", true, _archive);

        var project = await (await connector.MasterApi.GetProjectAsync(id)).Content.ReadAsStringAsync();
        Assert.Contains("\"Invoices\"", project);
        Assert.Contains("\"1.1.0\"", project);
        Assert.True((await connector.MasterApi.DownloadProjectAsync(id.ToString(), "1.1.0")).IsSuccessStatusCode);

        // The same version twice, and a project the server does not have, are refused with the server's text.
        var twice = await Assert.ThrowsAsync<HttpRequestException>(() => connector.ProjectApi.UploadProjectVersionAsync(id, "Main.pix", "1.1.0", "", null, _archive));
        Assert.Equal("Project version already exists.", twice.Message);
        var missing = await Assert.ThrowsAsync<HttpRequestException>(() => connector.ProjectApi.UploadProjectVersionAsync(999, "Main.pix", "1.0.0", "", null, _archive));
        Assert.Equal("Project not found.", missing.Message);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, missing.StatusCode);
    }
}
