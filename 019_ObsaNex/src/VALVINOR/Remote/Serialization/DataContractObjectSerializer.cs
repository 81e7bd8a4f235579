using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace VALVINOR.Remote.Serialization;

public class DataContractObjectSerializer : IObjectSerializer
{
    private readonly IEnumerable<Type> _knownTypes;

    public DataContractObjectSerializer(IEnumerable<Type> knownTypes)
    {
        _knownTypes = knownTypes ?? Array.Empty<Type>();
    }

    public void Serialize(Stream destination, object o, Type type)
    {
        var serializer = new DataContractSerializer(type, _knownTypes);
        serializer.WriteObject(destination, o);
    }

    public object Deserialize(Stream source, Type type)
    {
        var serializer = new DataContractSerializer(type, _knownTypes);
        return serializer.ReadObject(source)!;
    }
}
