using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ObsaNex.MasterConnection.MasterConnectors;
using VALVINOR.Master.Templates;
using Xunit;

namespace MasterConnection.Tests;

/// <summary>Studio's publishing path: a project (or template) archive uploaded as a new one, then as a new version of it.</summary>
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

    [Fact]
    public async Task UploadTemplate_IsListedByType_Downloaded_AndGetsVersion()
    {
        var connector = new MasterConnector(new Uri(_master.Urls.First() + "/"), "admin", "admin");
        await connector.ConnectAsync();
        // Read as Studio's UserConnection reads them.
        async Task<T> Read<T>(Task<HttpResponseMessage> request) =>
            JsonConvert.DeserializeObject<T>(await (await request).EnsureSuccessStatusCode().Content.ReadAsStringAsync(), new VersionConverter())!;

        await connector.ProjectApi.UploadTemplateAsync("Mail robot", TemplateType.Project, "sends mail", "1.0.0", "Mail robot.zip", _archive);
        var template = Assert.Single(await Read<List<TemplateInfo>>(connector.MasterApi.GetTemplateListAsync(TemplateType.Project)));
        Assert.Empty(await Read<List<TemplateInfo>>(connector.MasterApi.GetTemplateListAsync(TemplateType.Script)));
        Assert.Equal(("Mail robot", "sends mail", "Mail robot.zip"), (template.Name, template.Description, template.TemplateVersions[0].FileName));

        var file = await Read<TemplateFileInfo>(connector.MasterApi.DownloadTemplateAsync(template.Id, "1.0.0"));
        Assert.Equal(("Mail robot", "project archive"), (file.Name, System.Text.Encoding.UTF8.GetString(file.ZipCompressedContent)));

        await connector.ProjectApi.UploadTemplateVersionAsync(template.Id, "1.1.0", "second", true, "Mail robot.zip", _archive);
        template = (await Read<List<TemplateInfo>>(connector.MasterApi.GetTemplateListAsync(TemplateType.Project)))[0];
        Assert.Equal(new Version(1, 1, 0), template.TemplateVersions.Single(v => v.Id == template.ActiveVersionId).Version);
    }
}
