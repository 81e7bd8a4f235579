using System.Net.WebSockets;

namespace WebMessagingHost;

/// <summary>
/// One text message received on a socket.
/// </summary>
public sealed class ConnectionMessage
{
    public ConnectionMessage(string message, WebSocket socket, string socketId)
    {
        Message = message;
        Socket = socket;
        SocketId = socketId;
    }

    public string Message { get; }

    public WebSocket Socket { get; }

    public string SocketId { get; }
}
