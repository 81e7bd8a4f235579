/*
 * Converts RecorderApplicationOptions to and from JSON text with System.Text.Json, using one
 * shared settings instance for both directions so the names written match the names read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EVVIVIO.Recorder.Options
{
    /// <summary>
    /// An implementation of the <see cref="IRecorderApplicationOptionsSerializer"/> using the <see cref="System.Text.Json"/> library.
    /// </summary>
    public sealed class RecorderApplicationOptionsJsonSerializer
        : IRecorderApplicationOptionsSerializer
    {
        /// <summary>
        /// CamelCase turns StartupAppMode into "startupAppMode"; Never keeps null properties such
        /// as UiCultureOverride in the output as null.
        /// </summary>
        private readonly JsonSerializerOptions _serializerOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.Never
        };

        /// <inheritdoc/>
        public string Serialize(RecorderApplicationOptions options)
        {
            ArgumentNullException.ThrowIfNull(options, nameof(options));

            return JsonSerializer.Serialize(options, _serializerOptions);
        }

        /// <inheritdoc/>
        public RecorderApplicationOptions Deserialize([StringSyntax(StringSyntaxAttribute.Json)] ReadOnlySpan<char> serializedValue)
        {
            // Empty input is rejected before parsing.
            if (serializedValue.IsEmpty)
                throw new ArgumentException(paramName: nameof(serializedValue), message: null);

            // The init accessors' checks on the two startup modes run while the object is being
            // filled.
            return JsonSerializer.Deserialize<RecorderApplicationOptions>(serializedValue, _serializerOptions)!;
        }
    }
}
