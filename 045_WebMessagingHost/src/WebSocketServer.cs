using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using Microsoft.Extensions.Configuration;

namespace WebMessagingHost;

/// <summary>
/// Web sockets on http://127.0.0.1:{Port}/ (configuration key "Port"). Robot instances connect on
/// the path /instance, the browser extension on any other path.
/// </summary>
public sealed class WebSocketServer : IWebSocketServer
{
    public const int DefaultPort = 5176;
    public const string InstancePath = "/instance";

    private readonly IConnectionManager _connectionManager;
    private readonly ILogger<WebSocketServer> _logger;
    private readonly int _port;
    private readonly ConcurrentDictionary<string, WebSocket> _sockets = new();
    private HttpListener? _listener;

    public WebSocketServer(IConnectionManager connectionManager, IConfiguration configuration, ILogger<WebSocketServer> logger)
    {
        _connectionManager = connectionManager;
        _logger = logger;
        _port = configuration.GetValue("Port", DefaultPort);
    }

    public event EventHandler<ConnectionMessage> OnInstanceMessageReceived;
    public event EventHandler<ConnectionMessage> OnMessageReceived;
    public event EventHandler<string> OnDisconnect;

    public async Task StartServerAsync()
    {
        _listener = new HttpListener();
        _listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
        _listener.Start();
        _logger.LogInformation("Web sockets listening on 127.0.0.1:{Port}", _port);
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                break;
            }

            _ = HandleContextAsync(context);
        }
    }

    public void StopServer()
    {
        _listener?.Stop();
        foreach (var socket in _sockets.Values)
        {
            socket.Abort();
        }
    }

    public async Task SendDataToExtensionAsync(string socketId, string sourceMessage)
    {
        // The caller drops the socket from its routes on a SocketException.
        var connection = _connectionManager.GetConnection(socketId) ?? throw new SocketException((int)SocketError.NotConnected);
        await connection.SendLock.WaitAsync();
        try
        {
            await connection.Socket.SendAsync(Encoding.UTF8.GetBytes(sourceMessage), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException e)
        {
            throw new SocketException((int)SocketError.ConnectionReset, e.Message);
        }
        finally
        {
            connection.SendLock.Release();
        }
    }

    private async Task HandleContextAsync(HttpListenerContext context)
    {
        if (!context.Request.IsWebSocketRequest)
        {
            context.Response.StatusCode = 400;
            context.Response.Close();
            return;
        }

        var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
        var connection = new Connection(Guid.NewGuid().ToString("N"), socket);
        _sockets[connection.Id] = socket;
        bool isInstance = context.Request.Url?.AbsolutePath == InstancePath;
        if (!isInstance)
        {
            _connectionManager.AddConnection(connection);
        }

        try
        {
            await ReceiveAsync(connection, isInstance);
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException)
        {
            _logger.LogDebug(e, "Socket {SocketId} dropped", connection.Id);
        }
        finally
        {
            _sockets.TryRemove(connection.Id, out _);
            OnDisconnect?.Invoke(this, connection.Id);
            socket.Dispose();
        }
    }

    private async Task ReceiveAsync(Connection connection, bool isInstance)
    {
        var buffer = new byte[8192];
        using var message = new MemoryStream();
        while (connection.Socket.State == WebSocketState.Open)
        {
            var result = await connection.Socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await connection.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                return;
            }

            message.Write(buffer, 0, result.Count);
            if (!result.EndOfMessage)
            {
                continue;
            }

            var received = new ConnectionMessage(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length), connection.Socket, connection.Id);
            message.SetLength(0);
            (isInstance ? OnInstanceMessageReceived : OnMessageReceived)?.Invoke(this, received);
        }
    }
}
