using System;
using Newtonsoft.Json;

namespace Core.Master.Projects
{
    /// <summary>
    /// Reads JSON declared as an interface into the concrete type T, and writes values as they are.
    /// </summary>
    public class ConcreteConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType) => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            => serializer.Deserialize<T>(reader);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            => serializer.Serialize(writer, value);
    }
}
