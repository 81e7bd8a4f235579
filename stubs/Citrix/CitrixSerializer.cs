// Stands for the in-house CitrixSerializer package (not served): the serializer of objects that cross
// into a Citrix session. DataContract serialization that names each object's type on the wire, so
// activities and remote DTOs of any plug-in go through without a list of known types.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using VALVINOR.Remote.Serialization;

namespace CitrixSerializer
{
    public sealed class CitrixSerializer : IObjectSerializer
    {
        public static readonly Lazy<IObjectSerializer> SerializerLazy = new(() => new CitrixSerializer());

        private static DataContractSerializer Create(Type type) =>
            new(type, new DataContractSerializerSettings { DataContractResolver = new TypeNameResolver() });

        public void Serialize(Stream destination, object o, Type type) => Create(type).WriteObject(destination, o);

        public object Deserialize(Stream source, Type type) => Create(type).ReadObject(source)!;

        /// <summary>
        /// Writes a type as its full name in the namespace of its assembly name, and finds it again by both.
        /// </summary>
        private sealed class TypeNameResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver,
                out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    return true;
                }

                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.FullName!);
                typeNamespace = dictionary.Add(type.Assembly.GetName().Name!);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType,
                DataContractResolver knownTypeResolver) =>
                knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                ?? Type.GetType($"{typeName}, {typeNamespace}")
                ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a.GetName().Name == typeNamespace)
                    .Select(a => a.GetType(typeName))
                    .FirstOrDefault(t => t != null);
        }
    }
}
