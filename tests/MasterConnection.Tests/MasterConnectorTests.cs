using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using ObsaNex.MasterConnection.MasterConnectors;
using VALVINOR.Master.Queues;
using Xunit;

namespace MasterConnection.Tests;

public sealed class MasterConnectorTests : IAsyncLifetime
{
    private WebApplication _master = null!;
    private Uri _uri = null!;

    public async Task InitializeAsync()
    {
        _master = MasterStandIn.StandInServer.Build(new[] { "--urls=http://127.0.0.1:0" });
        await _master.StartAsync();
        _uri = new Uri(_master.Urls.First() + "/");
    }

    public async Task DisposeAsync() => await _master.DisposeAsync();

    [Fact]
    public async Task Connect_ReadsVersion_AndLicenceIsRefused()
    {
        var connector = new MasterConnector(_uri, "admin", "admin");
        await connector.ConnectAsync();

        Assert.Equal(new Version(MasterStandIn.StandInServer.Version), connector.MasterVersion);
        Assert.Equal(HubConnectionState.Connected, connector.HubConnection.State);
        await Assert.ThrowsAsync<HubException>(() => connector.LockLicenseAsync());

        await connector.DisconnectAsync();
        Assert.Equal(HubConnectionState.Disconnected, connector.HubConnection.State);
    }

    [Fact]
    public async Task Connect_WithWrongPassword_FailsUnauthorized()
    {
        var connector = new MasterConnector(_uri, "admin", "wrong");

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => connector.ConnectAsync());
        Assert.Contains("401", error.Message);
        Assert.Null(connector.AccessToken);
    }

    [Fact]
    public async Task Connect_ToUnreachableAddress_FailsOnEmptyVersion()
    {
        // The version request fails silently, so the fallback path ends on parsing an empty version.
        var connector = new MasterConnector(new Uri("http://127.0.0.1:1/"), "admin", "admin");

        var error = await Assert.ThrowsAsync<ArgumentException>(() => connector.ConnectAsync());
        Assert.Contains("Version string portion was too short or too long", error.Message);
    }

    [Fact]
    public async Task RestJobs_ProjectsTasksDataQueues()
    {
        var connector = new MasterConnector(_uri, "admin", "admin");
        await connector.ConnectAsync();
        var api = connector.MasterApi;

        var projects = await api.GetProjectListAsync();
        Assert.Contains("\"Demo\"", await projects.Content.ReadAsStringAsync());
        var download = await api.DownloadProjectAsync("1", "1.1.0");
        Assert.True(download.IsSuccessStatusCode);
        Assert.False((await api.DownloadProjectAsync("1", "9.9.9")).IsSuccessStatusCode);

        var task = Assert.Single(await api.GetTaskList());
        Assert.Equal(0, (await api.StartTask(task.Id)).Status);
        Assert.Equal(2, (await api.StartTask(task.Id)).Status);
        Assert.Equal("Task stopped.", await api.StopTask(task.Id));

        await api.SetValueByKeyAsync("greeting", "bonjour");
        Assert.Equal("bonjour", await api.GetValueByIdAsync(1));
        Assert.Equal("{\"login\":\"robot\",\"password\":\"secret\"}", await api.GetCredentialByKeyAsync("mail"));
        await Assert.ThrowsAsync<Refit.ApiException>(() => api.GetValueByKeyAsync("mail"));

        var pushed = await api.PushElementToQueueExtAsync(new QueueItemPushApiInputData { QueueName = "q", Data = "d1", Priority = 1 });
        var id = (await pushed.Content.ReadFromJsonAsync<QueueItemData>())!.Id;
        var taken = await api.GetElementFromQueueExtAsync("q");
        Assert.Equal(id, (await taken.Content.ReadFromJsonAsync<QueueItemData>())!.Id);
        await connector.QueueApi.ConfirmQueueItemProcessFinishExtAsync(new QueueItemConfirmApiInputData { Id = id, IsSuccess = true }, default);
        Assert.Equal("2", await (await api.GetQueueItemStatusAsync(id)).Content.ReadAsStringAsync());

        // A second confirmation is refused; QueueApi reports the server's reason.
        var error = await Assert.ThrowsAsync<Exception>(() =>
            connector.QueueApi.ConfirmQueueItemProcessFinishExtAsync(new QueueItemConfirmApiInputData { Id = id, IsSuccess = false }, default));
        Assert.Equal("Queue item is not being processed.", error.Message);

        await connector.DisconnectAsync();
    }

    [Fact]
    public void StoredPassword_RoundTrips_AndDamagedDataGivesEmpty()
    {
        var data = MasterPasswordEncryption.EncryptPassword("s3cret");

        Assert.Equal("s3cret", MasterPasswordEncryption.DecryptPassword(data));
        Assert.Equal(string.Empty, MasterPasswordEncryption.DecryptPassword(data[..^1]));
    }
}
