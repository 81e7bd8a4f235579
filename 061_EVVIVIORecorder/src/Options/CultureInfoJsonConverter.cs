/*
 * Stores a CultureInfo in JSON as its culture name string, such as "en-US", and rebuilds it from
 * that name; the options record uses it for UiCultureOverride.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EVVIVIO.Recorder.Options
{
    internal sealed class CultureInfoJsonConverter
        : JsonConverter<CultureInfo>
    {
        public override CultureInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null gives a null name and thus a null culture.
            var cultureName = reader.GetString();
            if (cultureName is null)
                return null;

            // An unknown name makes the CultureInfo constructor throw.
            return new CultureInfo(cultureName);
        }

        /// <summary>
        /// A null culture is written as JSON null.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, CultureInfo value, JsonSerializerOptions options)
            => writer.WriteStringValue(value?.Name);
    }
}
