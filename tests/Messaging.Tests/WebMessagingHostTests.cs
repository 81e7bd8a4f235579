using System.Net.WebSockets;
using System.Text;
using Tests.Shared;
using Xunit;

namespace Messaging.Tests;

/// <summary>
/// Runs 045 as its README starts it and talks to it as a robot instance (/instance) and as the
/// browser extension (/).
/// </summary>
public sealed class WebMessagingHostTests
{
    private const string Complete = "{\"message\":\"complete\"}";

    [Fact]
    public async Task FreezesAnInstanceUntilTheExtensionBindsThenRelaysBothWays()
    {
        var (host, port) = WebMessagingHostProcess.Start(Path.Combine(AppContext.BaseDirectory, "WebMessagingHost"));
        using var _ = host;
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        try
        {
            using var robot = await ConnectAsync(port, "instance", cts.Token);
            Assert.Equal(Complete, await SendAndReceiveAsync(robot, Instance(0, ""), cts.Token));
            Assert.Equal(Complete, await SendAndReceiveAsync(robot, Instance(2, "10000"), cts.Token));
            Assert.Equal("{\"message\":\"frozen\"}", await SendAndReceiveAsync(robot, Instance(1, "{}"), cts.Token));

            using var extension = await ConnectAsync(port, "", cts.Token);
            await SendAsync(extension, "#BindSocket#robot1", cts.Token);
            await Task.Delay(500, cts.Token);

            const string request = "{\"function\":\"getURL\",\"tabId\":3}";
            await SendAsync(robot, Instance(1, request), cts.Token);
            Assert.Equal(request, await ReceiveAsync(extension, cts.Token));
            const string answer = "{\"message\":\"http://127.0.0.1/page\",\"tabId\":3}";
            await SendAsync(extension, answer, cts.Token);
            Assert.Equal(answer, await ReceiveAsync(robot, cts.Token));
        }
        finally
        {
            host.Kill();
            await host.WaitForExitAsync();
        }
    }

    private static string Instance(int messageType, string data) =>
        $"{{\"InstanceId\":\"robot1\",\"MessageType\":{messageType},\"Data\":\"{Convert.ToBase64String(Encoding.UTF8.GetBytes(data))}\"}}";

    private static async Task<ClientWebSocket> ConnectAsync(int port, string path, CancellationToken cancellationToken)
    {
        while (true)
        {
            var socket = new ClientWebSocket();
            try
            {
                await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/{path}"), cancellationToken);
                return socket;
            }
            catch (WebSocketException)
            {
                socket.Dispose();
                await Task.Delay(200, cancellationToken);
            }
        }
    }

    private static Task SendAsync(WebSocket socket, string text, CancellationToken cancellationToken) =>
        socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, cancellationToken);

    private static async Task<string> ReceiveAsync(WebSocket socket, CancellationToken cancellationToken)
    {
        var buffer = new byte[8192];
        var result = await socket.ReceiveAsync(buffer, cancellationToken);
        return Encoding.UTF8.GetString(buffer, 0, result.Count);
    }

    private static async Task<string> SendAndReceiveAsync(WebSocket socket, string text, CancellationToken cancellationToken)
    {
        await SendAsync(socket, text, cancellationToken);
        return await ReceiveAsync(socket, cancellationToken);
    }
}
