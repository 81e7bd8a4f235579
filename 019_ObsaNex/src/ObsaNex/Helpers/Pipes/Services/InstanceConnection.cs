using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaNex.Helpers.Pipes.Services;

internal sealed class InstanceConnection : IAsyncDisposable
{
    private static readonly TimeSpan _closeHandshakeTimeout = TimeSpan.FromSeconds(2);

    public readonly SemaphoreSlim processingLock = new(1, 1);
    public TaskCompletionSource<string>? pendingResponse;
    public CancellationTokenSource ReaderCancellationTokenSource { get; set; } = new();
    public IWebSocketClient? WebSocket { get; set; }
    public volatile WebHostConnectStatus connectStatus;
    public volatile bool isConnected;

    public async ValueTask DisposeAsync()
    {
        var pending = Interlocked.Exchange(ref pendingResponse, null);
        pending?.TrySetResult("{}");

        var socket = WebSocket;
        WebSocket = null;
        if (socket is not null)
        {
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    using var closeCts = new CancellationTokenSource(_closeHandshakeTimeout);
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, closeCts.Token)
                        .ConfigureAwait(false);
                }
            }
            catch
            {
                // Best effort close.
            }
        }

        try
        {
            ReaderCancellationTokenSource.Cancel();
        }
        catch
        {
            // Ignore dispose race.
        }

        socket?.Dispose();
        ReaderCancellationTokenSource.Dispose();
        processingLock.Dispose();

        isConnected = false;
        connectStatus = WebHostConnectStatus.None;
    }
}
