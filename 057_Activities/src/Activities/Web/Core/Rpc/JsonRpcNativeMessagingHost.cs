/*
 * Adapts a StreamJsonRpc connection to INativeMessagingHost: each call invokes the remote method
 * ExecuteFunctionAsync with the command JSON as its only argument and returns the string reply.
 */
using StreamJsonRpc;
using System.Threading;
using System.Threading.Tasks;

namespace Activities.Web.Core.Rpc;

public sealed class JsonRpcNativeMessagingHost : INativeMessagingHost
{
    private readonly JsonRpc _jsonRpc;
    private bool _disposed;

    public JsonRpcNativeMessagingHost(JsonRpc jsonRpc)
    {
        _jsonRpc = jsonRpc;
    }

    public Task<string> ExecuteFunctionAsync(string functionJson, CancellationToken cancellationToken = default)
    {
        // Null or empty JSON throws ArgumentException before anything is sent.
        ArgumentException.ThrowIfNullOrEmpty(functionJson);
        ObjectDisposedException.ThrowIf(_disposed, this);
        return _jsonRpc.InvokeWithCancellationAsync<string>(
            targetName: "ExecuteFunctionAsync",
            arguments: Wrap(functionJson),
            cancellationToken: cancellationToken);
    }

    public void Dispose()
    {
        if(_disposed)
        {
            return;
        }

        _jsonRpc.Dispose();
        _disposed = true;
    }

    /// <summary>
    /// Packs the values into the positional argument array, so the remote side receives the JSON
    /// string as one parameter.
    /// </summary>
    private static object?[] Wrap(params object?[] values)
    {
        return values;
    }
}
