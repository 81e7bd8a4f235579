using System;
using System.IO;

namespace VALVINOR.Remote.Serialization;

/// <summary>
/// Writes an object of a given type to a stream and reads it back.
/// </summary>
public interface IObjectSerializer
{
    void Serialize(Stream destination, object o, Type type);

    object Deserialize(Stream source, Type type);
}
