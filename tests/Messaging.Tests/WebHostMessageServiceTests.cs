using CodeContractor.FeatureManagement;
using ObsaNex.Helpers.Pipes.Exceptions;
using ObsaNex.Helpers.Pipes.Managers;
using ObsaNex.Helpers.Pipes.Managers.Builders;
using ObsaNex.Helpers.Pipes.Messages;
using ObsaNex.Helpers.Pipes.Messages.DataContract;
using ObsaNex.Helpers.Pipes.Options;
using ObsaNex.Helpers.Pipes.Services;
using ObsaNex.Helpers.Pipes.Utils;
using ObsaNex.Helpers.StreamManagers;
using Xunit;

namespace Messaging.Tests;

/// <summary>
/// 019's robot-side client against a host made of 019's own echo server and pipe manager.
/// </summary>
public sealed class WebHostMessageServiceTests
{
    [Fact]
    public async Task HandshakesOnTheEchoPipeThenGetsTheHostsReplyOnTheInstancePipes()
    {
        RpaFeatureManager.SetTestManager(Features.PointToPointChannel);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var echoServer = new PipeManager(new PipeManagerOptions
        {
            ManagerMode = PipeManagerMode.Second,
            IsEchoServer = true,
            EchoServerPipeName = PipeNameHelper.GetEchoServerPipeName(),
        }, null, new DataContractStreamManager(PipeManager.DefaultTypes));
        var handshake = new TaskCompletionSource<string>();
        echoServer.MessageReceived += (_, e) => handshake.TrySetResult((string)e.PipeData);
        _ = echoServer.ConnectAsync(cts.Token);
        string instanceId = "none";
        try
        {
            var service = new WebHostMessageService();
            var reply = service.SendMessageAndWaitSourceAsync("{\"function\":\"getURL\"}", cts.Token);

            instanceId = await handshake.Task.WaitAsync(cts.Token);
            Assert.Equal(service.GetInstanceId(), instanceId);
            var (first, second) = PipeNameHelper.GetPipeNames(instanceId);
            IPipeManager host = new PipeManagerBuilder(PipeManagerMode.Second).WithNames(second, first).WithoutTimeout().WithoutPings().Build();
            host.MessageReceived += (_, e) =>
            {
                if (e.PipeData is DataMessage request)
                {
                    _ = host.SendAsync(new DataMessage($"{{\"message\":{request.PipeData}}}"));
                }
            };
            await host.ConnectAsync(cts.Token);

            Assert.Equal("{\"message\":{\"function\":\"getURL\"}}", await reply);
        }
        finally
        {
            cts.Cancel();
            // The managers keep their Unix sockets open for the process's life.
            foreach (string socket in Directory.GetFiles(Path.GetTempPath(), $"CoreFxPipe_*{instanceId}"))
            {
                File.Delete(socket);
            }
        }
    }

    [Fact]
    public async Task PipeManagerReportsDisconnectedWhenThePeerCloses()
    {
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        string instanceId = Guid.NewGuid().ToString("N");
        var (first, second) = PipeNameHelper.GetPipeNames(instanceId);
        var client = (PipeManager)new PipeManagerBuilder(PipeManagerMode.First).WithNames(first, second).WithoutTimeout().WithoutPings().Build();
        var host = (PipeManager)new PipeManagerBuilder(PipeManagerMode.Second).WithNames(second, first).WithoutTimeout().WithoutPings().Build();
        var disconnected = new TaskCompletionSource();
        client.Disconnected += (_, _) => disconnected.TrySetResult();
        try
        {
            await Task.WhenAll(client.ConnectAsync(cts.Token), host.ConnectAsync(cts.Token));

            host.Dispose();

            await disconnected.Task.WaitAsync(cts.Token);
        }
        finally
        {
            cts.Cancel();
            foreach (string socket in Directory.GetFiles(Path.GetTempPath(), $"CoreFxPipe_*{instanceId}"))
            {
                File.Delete(socket);
            }
        }
    }

    [Fact]
    public async Task SendBeforeConnectingReportsTheFailedWrite()
    {
        string instanceId = Guid.NewGuid().ToString("N");
        var (first, second) = PipeNameHelper.GetPipeNames(instanceId);
        var client = (PipeManager)new PipeManagerBuilder(PipeManagerMode.First).WithNames(first, second).WithoutTimeout().WithoutPings().Build();
        try
        {
            // Nothing is connected, so the write fails.
            await Assert.ThrowsAsync<PipeSendException>(() => client.SendAsync(new DataMessage("lost")));
            Assert.Throws<PipeSendException>(() => client.Send("lost"));
        }
        finally
        {
            client.Dispose();
            foreach (string socket in Directory.GetFiles(Path.GetTempPath(), $"CoreFxPipe_*{instanceId}"))
            {
                File.Delete(socket);
            }
        }
    }

    [Fact]
    public async Task StreamManagerReadsOnlyItsKnownMessageTypes()
    {
        var manager = new DataContractStreamManager(PipeManager.DefaultTypes);
        using var stream = new MemoryStream();
        // As PipeManager writes: every message under its IPipeMessage root type.
        await manager.Writer.WriteObjectAsync(stream, new WebHostMessage("ping"), typeof(IPipeMessage));
        await manager.Writer.WriteObjectAsync(stream, 42, typeof(int));
        stream.Position = 0;

        Assert.Equal("ping", Assert.IsType<WebHostMessage>(await manager.ReadAsync(stream)).Message);
        await Assert.ThrowsAsync<InvalidDataException>(() => manager.ReadAsync(stream));
    }
}
