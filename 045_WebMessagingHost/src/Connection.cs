using System.Net.WebSockets;

namespace WebMessagingHost;

/// <summary>
/// One extension web socket. A connection starts free and becomes direct once the extension binds
/// it to an instance's tab.
/// </summary>
public sealed class Connection
{
    public Connection(string id, WebSocket socket)
    {
        Id = id;
        Socket = socket;
    }

    public string Id { get; }

    public WebSocket Socket { get; }

    public ConnectionMode Mode { get; set; } = ConnectionMode.Free;

    /// <summary>
    /// A web socket allows one send at a time.
    /// </summary>
    public SemaphoreSlim SendLock { get; } = new(1, 1);
}
