using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Remote.Serialization;

namespace VALVINOR.Remote;

public class ObjectWriter : IObjectWriter
{
    private const CompressionLevel MessageCompressionLevel = CompressionLevel.Optimal;

    public ObjectWriter(IObjectSerializer serializer)
        : this(serializer, true)
    {
    }

    public ObjectWriter(IObjectSerializer serializer, bool compressData)
    {
        Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        CompressData = compressData;
    }

    protected IObjectSerializer Serializer { get; }
    protected bool CompressData { get; }
    protected static Encoding Encoding => Encoding.UTF8;

    public async Task WriteObjectAsync(Stream stream, object obj, Type type, CancellationToken cancellationToken = default)
    {
        if (stream == null || !stream.CanWrite)
        {
            throw new ArgumentException("Stream is not writable.", nameof(stream));
        }

        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        if (type == null || type.FullName == null || type.AssemblyQualifiedName == null)
        {
            throw new ArgumentException($"Type '{type}' cannot be serialized.");
        }

        var typeData = Encoding.GetBytes(type.FullName);
        var fullTypeData = Encoding.GetBytes(type.AssemblyQualifiedName);
        var objectData = Serializer.SerializeToBytes(obj, type);
        var messageSize = sizeof(int);

        var flags = CompressData ? MessageFlags.GZipCompressedData : MessageFlags.None;
        if (CompressData)
        {
            MemoryStream compressedStream = new();
            using (GZipStream gzip = new(compressedStream, MessageCompressionLevel, true))
            {
                await WriteDataAsync(gzip, cancellationToken, typeData, fullTypeData, objectData)
                    .ConfigureAwait(false);
            }

            messageSize += checked((int)compressedStream.Length);
            await WriteHeaderAsync(stream, messageSize, flags, cancellationToken)
                .ConfigureAwait(false);
            compressedStream.Position = 0;
            await compressedStream.CopyToAsync(stream).ConfigureAwait(false);
        }
        else
        {
            messageSize += GetTotalLength(typeData, fullTypeData, objectData);
            await WriteHeaderAsync(stream, messageSize, flags, cancellationToken)
                .ConfigureAwait(false);
            await WriteDataAsync(stream, cancellationToken, typeData, fullTypeData, objectData)
                .ConfigureAwait(false);
        }
    }

    private static int GetTotalLength(params ReadOnlyMemory<byte>[] buffers)
    {
        int length = 0;
        foreach (var buffer in buffers)
        {
            length += sizeof(int);
            length += buffer.Length;
        }

        return length;
    }

    private static readonly SemaphoreSlim _semaphoreSlim = new(1, 1);

    private static async ValueTask WriteHeaderAsync(Stream destination, int messageSize, MessageFlags flags,
        CancellationToken cancellationToken)
    {
        await _semaphoreSlim.WaitAsync(cancellationToken);
        try
        {
            await destination.WriteAsync(BitConverter.GetBytes(messageSize), cancellationToken).ConfigureAwait(false);
            await destination.WriteAsync(BitConverter.GetBytes((int)flags), cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    private static async ValueTask WriteDataAsync(Stream destination, CancellationToken cancellationToken,
        params ReadOnlyMemory<byte>[] buffers)
    {
        await _semaphoreSlim.WaitAsync(cancellationToken);
        try
        {
            foreach (var buffer in buffers)
            {
                await destination.WriteAsync(BitConverter.GetBytes(buffer.Length), cancellationToken)
                    .ConfigureAwait(false);
                await destination.WriteAsync(buffer, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }
}
