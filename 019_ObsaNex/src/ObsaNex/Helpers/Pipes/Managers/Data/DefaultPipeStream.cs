using System;
using System.IO.Pipes;

namespace ObsaNex.Helpers.Pipes.Managers.Data;

/// <summary>
/// Unconnected placeholder streams for echo managers, which never use their regular pipes. The
/// server placeholder shares one per-process name, so it holds one pipe however often it is made.
/// </summary>
public static class DefaultPipeStream
{
    private static readonly string PlaceholderName = $"ObsaNexDefaultPipe_{Environment.ProcessId}";

    public static NamedPipeClientStream ClientStream() => new(".", PlaceholderName, PipeDirection.In, PipeOptions.Asynchronous);

    public static NamedPipeServerStream ServerStream() => new(PlaceholderName, PipeDirection.Out,
        NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
}
