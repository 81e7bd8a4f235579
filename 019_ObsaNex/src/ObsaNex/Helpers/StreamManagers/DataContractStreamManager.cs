using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Remote;
using VALVINOR.Remote.Serialization;
using ObsaNex.Helpers.Pipes.Messages;

namespace ObsaNex.Helpers.StreamManagers;

public sealed class DataContractStreamManager : ITypedStreamManager
{
    public DataContractStreamManager(IEnumerable<Type> knownTypes)
    {
        KnownTypes = knownTypes.ToArray();
        Serializer = new DataContractObjectSerializer(KnownTypes);
        Reader = new ObjectReader(Serializer, KnownTypes);
        Writer = new ObjectWriter(Serializer);
    }

    public Type[] KnownTypes { get; private set; }
    public DataContractObjectSerializer Serializer { get; private set; }
    public ObjectReader Reader { get; private set; }
    public ObjectWriter Writer { get; private set; }
    public Stream ReadStream { get; private set; }
    public Stream WriteStream { get; private set; }

    public Task WriteAsync<T>(T obj, CancellationToken cancellationToken = default)
    {
        if (WriteStream == null!)
        {
            throw new InvalidOperationException("Execute BindToStreams first");
        }

        // Inner type check
        var type = typeof(T);
        if (!KnownTypes.Contains(type))
        {
            throw new ArgumentException("Message type is not KnownType:", type.FullName);
        }

        if (obj is IDataMessage { PipeData: not null } dataMessage)
        {
            type = dataMessage.PipeData.GetType();
            if (!KnownTypes.Contains(type))
            {
                throw new ArgumentException("Object type in DataMessage is not KnownType:", type.FullName);
            }
        }

        return Writer.WriteObjectAsync(WriteStream!, obj, typeof(T), cancellationToken);
    }

    public Task WriteAsync<T>(Stream stream, object obj, CancellationToken cancellationToken = default)
    {
        WriteStream = stream;
        return WriteAsync(obj, cancellationToken);
    }

    public Task<object> ReadAsync(CancellationToken cancellationToken = default)
    {
        if (ReadStream == null!)
        {
            throw new InvalidOperationException("Execute BindToStreams first");
        }

        return Reader.ReadObjectAsync(ReadStream, cancellationToken);
    }

    public Task<object> ReadAsync(Stream stream, CancellationToken cancellationToken = default)
    {
        return stream == null ? ReadAsync(cancellationToken) : Reader.ReadObjectAsync(stream, cancellationToken);
    }

    public void BindToStreams(Stream readStream, Stream writeStream)
    {
        ReadStream = readStream;
        WriteStream = writeStream;
    }
}
