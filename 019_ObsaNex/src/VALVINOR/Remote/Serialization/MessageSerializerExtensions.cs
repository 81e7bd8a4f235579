using System;
using System.IO;

namespace VALVINOR.Remote.Serialization;

public static class MessageSerializerExtensions
{
    public static T Deserialize<T>(this IObjectSerializer serializer, Stream source)
    {
        return (T)serializer.Deserialize(source, typeof(T));
    }

    public static object DeserializeFromBytes(this IObjectSerializer serializer, ReadOnlySpan<byte> buffer, Type type)
    {
        var tempStream = new MemoryStream();
        tempStream.Write(buffer);
        tempStream.Position = 0;
        return serializer.Deserialize(tempStream, type);
    }

    public static T DeserializeFromBytes<T>(this IObjectSerializer serializer, ReadOnlySpan<byte> buffer)
    {
        return (T)serializer.DeserializeFromBytes(buffer, typeof(T));
    }

    public static void Serialize<T>(this IObjectSerializer serializer, Stream destination, T obj)
    {
        serializer.Serialize(destination, obj!, typeof(T));
    }

    public static byte[] SerializeToBytes(this IObjectSerializer serializer, object obj, Type type)
    {
        var tempStream = new MemoryStream();
        serializer.Serialize(tempStream, obj, type);
        return tempStream.ToArray();
    }

    public static byte[] SerializeToBytes<T>(this IObjectSerializer serializer, T obj)
    {
        return serializer.SerializeToBytes(obj!, typeof(T));
    }
}
