using System.IO.Pipes;
using EVVIVIO.Recorder.Rpc;

namespace EVVIVIO.Recorder.Desktop.Recording;

/// <summary>
/// Connects to Studio's JSON-RPC server on the named pipe Studio passed in the second argument.
/// </summary>
public sealed class NamedPipeRpcStreamFactory(string pipeName) : IRpcStreamFactory
{
    public Stream GetRpcStream()
    {
        var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        pipe.Connect();
        return pipe;
    }
}
