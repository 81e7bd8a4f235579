using System;
using System.Buffers;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ObsaNex.Helpers;
using VALVINOR.Remote.Serialization;

namespace VALVINOR.Remote;

internal sealed class MemoryReader
{
    internal MemoryReader(ReadOnlyMemory<byte> buffer)
    {
        Buffer = buffer;
    }

    internal ReadOnlyMemory<byte> Buffer { get; }
    internal int Offset { get; private set; }

    internal int ReadInt32()
    {
        if (Buffer.Length - Offset < sizeof(int))
        {
            throw new InvalidDataException("Message is truncated.");
        }

        var slice = Buffer[Offset..];
        var val = BitConverter.ToInt32(slice.Span);
        Offset += 4;
        return val;
    }

    internal ReadOnlyMemory<byte> ReadBytes(int count)
    {
        if (count < 0 || count > Buffer.Length - Offset)
        {
            throw new InvalidDataException($"Invalid data length {count}.");
        }

        var result = Buffer.Slice(Offset, count);
        Offset += count;
        return result;
    }

    internal ReadOnlyMemory<byte> ReadToEnd()
    {
        var remains = Buffer.Length - Offset;
        return ReadBytes(remains);
    }
}

public class ObjectReader : IObjectReader
{
    public ObjectReader(IObjectSerializer serializer)
        : this(serializer, null)
    {
    }

    /// <param name="allowedTypes">The only message types read; null reads any type the message names.</param>
    public ObjectReader(IObjectSerializer serializer, IEnumerable<Type>? allowedTypes)
    {
        Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        AllowedTypes = allowedTypes?.ToArray();
    }

    protected IObjectSerializer Serializer { get; }
    protected Type[]? AllowedTypes { get; }
    protected static Encoding Encoding => Encoding.UTF8;

    public async Task<object?> ReadObjectAsync(Stream stream, CancellationToken cancellationToken = default)
    {
        if (stream == null || !stream.CanRead)
        {
            throw new ArgumentException("Stream is not readable.", nameof(stream));
        }

        var messageSize = await ReadInt32Async(stream, cancellationToken).ConfigureAwait(false);
        if (messageSize < sizeof(int))
        {
            throw new InvalidDataException($"Invalid message size {messageSize}.");
        }

        var bytePool = ArrayPool<byte>.Shared;
        var poolBuffer = bytePool.Rent(messageSize);
        try
        {
            var buffer = poolBuffer.AsMemory(0, messageSize);
            await stream.FillBufferAsync(buffer, cancellationToken).ConfigureAwait(false);

            var reader = new MemoryReader(buffer);
            var flags = (MessageFlags)reader.ReadInt32();

            if (flags.HasFlag(MessageFlags.GZipCompressedData))
            {
                var compreesedStream = new MemoryStream(reader.ReadToEnd().ToArray(), false);
                MemoryStream decompressedStream = new();
                using (GZipStream gzip = new(compreesedStream, CompressionMode.Decompress, true))
                {
                    await gzip.CopyToAsync(decompressedStream, cancellationToken).ConfigureAwait(false);
                }

                reader = new MemoryReader(decompressedStream.ToArray());
            }

            var typeData = reader.ReadBytes(reader.ReadInt32());
            var fullTypeData = reader.ReadBytes(reader.ReadInt32());
            var objectData = reader.ReadBytes(reader.ReadInt32());

            var  typeName = Encoding.GetString(typeData.Span);
            var fullTypeName = Encoding.GetString(fullTypeData.Span);
            var type = Type.GetType(typeName) ?? Type.GetType(fullTypeName);
            if (type == null)
            {
                throw new Exception($"Couldn't get type with name '{typeName}'.");
            }

            if (AllowedTypes != null && !AllowedTypes.Contains(type))
            {
                throw new InvalidDataException($"Type '{typeName}' is not an allowed message type.");
            }

            return Serializer.DeserializeFromBytes(objectData.Span, type);
        }
        finally
        {
            bytePool.Return(poolBuffer);
        }
    }

    private async ValueTask<int> ReadInt32Async(Stream stream, CancellationToken cancellationToken)
    {
        Memory<byte> buffer = new byte[4];
        await stream.FillBufferAsync(buffer, cancellationToken).ConfigureAwait(false);
        return BitConverter.ToInt32(buffer.Span);
    }
}
