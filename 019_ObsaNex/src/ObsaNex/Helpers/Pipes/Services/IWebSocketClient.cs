using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaNex.Helpers.Pipes.Services;

/// <summary>
/// The part of a client web socket an instance connection closes.
/// </summary>
public interface IWebSocketClient : IDisposable
{
    WebSocketState State { get; }

    Task CloseOutputAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken);
}
