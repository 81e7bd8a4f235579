using System.Net.WebSockets;
using System.Text;
using Runner.Core.Services;
using Tests.Shared;
using Xunit;

namespace RunnerApp.Tests;

/// <summary>
/// The Runner's web host client against 045 as its README starts it: the client binds its instance,
/// the browser extension binds to that instance, and a message goes to the extension and its answer comes back.
/// </summary>
public class WebHostMessageSocketServiceTests
{
    [Fact]
    public async Task MessageReachesTheBoundExtensionAndItsAnswerComesBack()
    {
        var (host, port) = WebMessagingHostProcess.Start(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../045_WebMessagingHost/bin",
            new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net10.0/WebMessagingHost")));
        using var _ = host;
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        try
        {
            var service = new WebHostMessageSocketService(port);
            await service.ConnectToWebHostAsync();

            using var extension = new ClientWebSocket();
            await extension.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), cts.Token);
            await extension.SendAsync(Encoding.UTF8.GetBytes("#BindSocket#" + service.GetInstanceId()), WebSocketMessageType.Text, true, cts.Token);
            await Task.Delay(500, cts.Token);

            const string answer = "{\"message\":\"http://127.0.0.1/page\",\"tabId\":3}";
            var reply = service.SendMessageAndWaitSourceAsync(new { function = "getURL", tabId = 3 }, cts.Token);
            var buffer = new byte[8192];
            var received = await extension.ReceiveAsync(buffer, cts.Token);
            Assert.Equal("{\"function\":\"getURL\",\"tabId\":3}", Encoding.UTF8.GetString(buffer, 0, received.Count));
            await extension.SendAsync(Encoding.UTF8.GetBytes(answer), WebSocketMessageType.Text, true, cts.Token);
            Assert.Equal(answer, await reply);
        }
        finally
        {
            host.Kill();
            await host.WaitForExitAsync();
        }
    }
}
