using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using CodeContractor.JsonServices;
using ObsaNex.Helpers.Pipes.Services;

namespace Runner.Core.Services;

public interface IGlobalSettingsService
{
}

/// <summary>
/// Settings shared by the whole application; the Runner registers it, nothing reads from it yet.
/// </summary>
public class GlobalSettingsService : IGlobalSettingsService
{
}

public interface IWebHostBindCommand
{
}

public interface IWebHostInstanceMessageService
{
}

/// <summary>
/// The robot-side client of the web messaging host (045) over its web socket
/// ws://127.0.0.1:{port}/instance: the instance binds itself on connect, then each message goes as
/// base64 JSON and waits for the host's reply ("{}" when none comes within a minute).
/// </summary>
public class WebHostMessageSocketService : IWebHostMessageService, IWebHostBindCommand, IWebHostInstanceMessageService
{
    private const string EmptyAnswer = "{}";
    private static readonly TimeSpan ReplyTimeout = TimeSpan.FromMinutes(1);

    private readonly int _port;
    private readonly SemaphoreSlim _lock = new(1, 1);
    private ClientWebSocket? _socket;
    private string _instanceId = Guid.NewGuid().ToString("N");
    private volatile TaskCompletionSource<string>? _pending;
    private string? _spinner;

    public WebHostMessageSocketService(int port = 5176) => _port = port;

    public string DefaultSpinner => _spinner ??= LoadSpinner();

    public async Task ConnectToWebHostAsync()
    {
        if (_socket?.State == WebSocketState.Open)
            return;
        var socket = new ClientWebSocket();
        await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/instance"), CancellationToken.None).ConfigureAwait(false);
        _socket = socket;
        _ = Task.Run(() => ReceiveAsync(socket));
        await ExchangeAsync(0, null, CancellationToken.None).ConfigureAwait(false); // ClientBinding
    }

    public async Task<string> SendMessageAndWaitSourceAsync(object message, CancellationToken cancellationToken = default)
    {
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await ConnectToWebHostAsync().ConfigureAwait(false);
            var json = message as string ?? JsonSerializer.Serialize(message);
            return await ExchangeAsync(1, Convert.ToBase64String(Encoding.UTF8.GetBytes(json)), cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _lock.Release();
        }
    }

    public async Task<JsonObject> SendMessageAndWaitAsync(object message, CancellationToken cancellationToken = default) =>
        new(await SendMessageAndWaitSourceAsync(message, cancellationToken).ConfigureAwait(false));

    public string GetInstanceId() => _instanceId;

    public void ManualReset() => _pending?.TrySetResult(EmptyAnswer);

    public void SetErrorConnection()
    {
        _socket?.Abort();
        _instanceId = Guid.NewGuid().ToString("N");
    }

    /// <summary>Sends one WebHostSocketMessage (MessageType 0 binding, 1 data) and waits for the reply.</summary>
    private async Task<string> ExchangeAsync(int messageType, string? data, CancellationToken cancellationToken)
    {
        var pending = _pending = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        var text = JsonSerializer.Serialize(new { InstanceId = _instanceId, MessageType = messageType, Data = data });
        await _socket!.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, cancellationToken).ConfigureAwait(false);
        try
        {
            return await pending.Task.WaitAsync(ReplyTimeout, cancellationToken).ConfigureAwait(false);
        }
        catch (TimeoutException)
        {
            return EmptyAnswer;
        }
    }

    private async Task ReceiveAsync(ClientWebSocket socket)
    {
        var buffer = new byte[8192];
        using var message = new MemoryStream();
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
                if (result.MessageType == WebSocketMessageType.Close)
                    break;
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                _pending?.TrySetResult(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                message.SetLength(0);
            }
        }
        catch (WebSocketException)
        {
        }
        _pending?.TrySetResult(EmptyAnswer);
    }

    private static string LoadSpinner()
    {
        using var stream = typeof(WebHostMessageService).Assembly.GetManifestResourceStream("ObsaNex.Helpers.Images.Spinner.gif")!;
        using var bytes = new MemoryStream();
        stream.CopyTo(bytes);
        return $"data:image/gif;base64,{Convert.ToBase64String(bytes.ToArray())}";
    }
}
