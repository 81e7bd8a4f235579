/*
 * Stores XPathSettings in JSON as one string value holding its DataContract XML. Read parses that
 * string back with a DataContractSerializer. Write serializes to compact XML and writes it as a
 * JSON string. In both directions a serializer failure is raised as a JsonException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml;
using VALVINOR.XPath;

namespace VALVINOR.Json;

public sealed class XPathSettingsJsonConverter : JsonConverter<XPathSettings>
{
    public override XPathSettings? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetString throws if the current token is not a string or null; a JSON null gives a null
        // result.
        var value = reader.GetString();

        if (value == null)
        {
            return null;
        }

        using var textReader = new StringReader(value);
        using var xmlReader = XmlReader.Create(textReader);

        var serializer = GetSerializer();

        try
        {
            return (XPathSettings)serializer.ReadObject(xmlReader)!;
        }
        catch (SerializationException e)
        {
            // Wrapped so the failure surfaces as a JSON error from the serializer, with the XML
            // error kept as the inner exception.
            throw new JsonException(null, e);
        }
    }

    public override void Write(Utf8JsonWriter writer, XPathSettings value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        var builder = new StringBuilder(2048);

        // No XML declaration and no indentation keep the embedded string short.
        var settings = new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true };

        using var xmlWriter = XmlWriter.Create(builder, settings);
        var serializer = GetSerializer();

        try
        {
            serializer.WriteObject(xmlWriter, value);
        }
        catch (SerializationException e)
        {
            throw new JsonException(null, e);
        }

        // XmlWriter buffers its output, so it is flushed before the builder is read; without this
        // the stored XML could be cut off.
        xmlWriter.Flush();
        writer.WriteStringValue(builder.ToString());
    }

    /// <summary>
    /// A new serializer is created on every call; nothing is shared between reads and writes.
    /// </summary>
    private static DataContractSerializer GetSerializer()
    {
        return new DataContractSerializer(typeof(XPathSettings));
    }
}
