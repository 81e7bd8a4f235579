using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaNex.Helpers;

public static class StreamHelper
{
    public static async ValueTask FillBufferAsync(this Stream stream, Memory<byte> buffer
        , CancellationToken cancellationToken = default)
    {
        await stream.ReadAtLeastAsync(buffer, buffer.Length, true, cancellationToken).ConfigureAwait(false);
    }

    public static void FillBuffer(this Stream stream, Span<byte> buffer)
    {
        var totalRead = 0;
        while (totalRead < buffer.Length)
        {
            var read = stream.Read(buffer[totalRead..]);
            if (read == 0)
            {
                throw new EndOfStreamException();
            }

            totalRead += read;
        }
    }

    public static void FillBuffer(this Stream stream, byte[] buffer, int offset, int count)
    {
        var span = buffer.AsSpan(offset, count);
        stream.FillBuffer(span);
    }

    public static Task FillBufferAsync(this Stream stream, byte[] buffer, int offset, int count
        , CancellationToken cancellationToken)
    {
        return stream.FillBufferAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();
    }

    public static void SafeDispose(this Stream stream)
    {
        if (stream == null)
        {
            return;
        }

        try
        {
            stream.Dispose();
        }
        catch
        {
            // ignored
        }
    }
}
