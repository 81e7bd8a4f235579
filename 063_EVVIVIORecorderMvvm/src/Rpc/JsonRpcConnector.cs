using StreamJsonRpc;

namespace EVVIVIO.Recorder.Rpc;

/// <summary>
/// Opens the stream to Studio's JSON-RPC server.
/// </summary>
public interface IRpcStreamFactory
{
	Stream GetRpcStream();
}

/// <summary>
/// Makes a JSON-RPC proxy of <typeparamref name="T"/> over a stream.
/// </summary>
public interface IJsonRpcConnector
{
	T Attach<T>(Stream stream) where T : class;
}

/// <summary>
/// StreamJsonRpc proxy; disposing it closes the connection.
/// </summary>
public sealed class JsonRpcConnector : IJsonRpcConnector
{
	public T Attach<T>(Stream stream) where T : class => JsonRpc.Attach<T>(stream);
}
