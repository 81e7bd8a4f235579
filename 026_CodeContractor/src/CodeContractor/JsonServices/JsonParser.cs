/*
 * Wraps System.Text.Json in a lookup API that tolerates missing data. JsonObject parses and owns a
 * JsonDocument. Its indexer and the wrapper's indexer both return JsonElementWrapper instances,
 * which are empty when a property is absent, so chains such as doc["a"]["b"] do not throw on a
 * missing key. Elements stay tied to their document, so wrappers must not be used after the
 * JsonObject is disposed. JsonExtensions gives similar non-throwing reads for JsonNode.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CodeContractor.JsonServices
{
    public class JsonElementWrapper
    {
        public JsonElementWrapper(JsonElement? element)
        {
            _element = element;
        }

        /// <summary>
        /// Is false for a wrapper built from a missing property; the Get* members then throw,
        /// because they read Value directly.
        /// </summary>
        public bool HasValue => _element.HasValue;

        /// <summary>
        /// Throws on a missing value or a mismatched kind; the Try* variants are the lenient reads.
        /// </summary>
        public int GetInt32()
        {
            return _element.Value.GetInt32();
        }

        public long GetInt64()
        {
            return _element.Value.GetInt64();
        }

        public string GetString()
        {
            return _element.Value.GetString();
        }

        public bool GetBoolean()
        {
            return _element.Value.GetBoolean();
        }

        public double GetDouble()
        {
            return _element.Value.GetDouble();
        }
        public decimal GetDecimal()
        {
            return _element.Value.GetDecimal();
        }

        /// <summary>
        /// Is a property rather than a method, and like the Get* methods it throws when no value is
        /// present.
        /// </summary>
        public DateTime GetDateTime => _element.Value.GetDateTime();

        public bool TryGetInt32(out int value)
        {
            // Returns false with 0 for a missing value, for a non-number such as the string "5",
            // and for a number that does not fit an int, e.g. 3.5 or 3000000000.
            value = 0;
            if (_element != null)
            {
                if (_element.Value.ValueKind == JsonValueKind.Number)
                    return _element.Value.TryGetInt32(out value);
            }
            return false;
        }

        public bool TryGetDouble(out double value)
        {
            value = 0;
            if (_element != null)
            {
                if (_element.Value.ValueKind == JsonValueKind.Number)
                    return _element.Value.TryGetDouble(out value);
            }
            return false;
        }

        public bool TryGetInt64(out long value)
        {
            value = 0;
            if (_element != null)
            {
                if (_element.Value.ValueKind == JsonValueKind.Number)
                    return _element.Value.TryGetInt64(out value);
            }
            return false;
        }

        /// <summary>
        /// Like the numeric Try* methods, the value kind is checked before parsing.
        /// </summary>
        public bool TryGetDateTime(out DateTime value)
        {
            value = new DateTime();
            // Only JSON strings in a format the parser accepts, such as ISO 8601 dates, succeed;
            // anything else leaves the default DateTime.
            return _element != null && _element.Value.ValueKind == JsonValueKind.String && _element.Value.TryGetDateTime(out value);
        }

        public bool TryGetDecimal(out decimal value)
        {
            value = decimal.Zero;
            if (_element != null)
            {
                if (_element.Value.ValueKind == JsonValueKind.Number)
                    return _element.Value.TryGetDecimal(out value);
            }
            return false;
        }

        public bool TryGetString(out string value)
        {
            value = default;
            try
            {
                if (_element == null)
                {
                    return false;
                }

                // A JSON null gives true with a null value; other non-string kinds throw inside
                // GetString and are turned into false.
                value = _element.Value.GetString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool TryGetBoolean(out bool value)
        {
            value = false;
            try
            {
                if (_element == null)
                {
                    return false;
                }

                // Only JSON true and false succeed; a string such as "true" throws and yields
                // false.
                value = _element.Value.GetBoolean();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty wrapper when this value is missing, is not an object, or lacks the
        /// property; names are matched case-sensitively.
        /// </summary>
        public JsonElementWrapper this[string propertyName]
        {
            get
            {
                if (_element != null)
                {
                    if (_element.Value.ValueKind == JsonValueKind.Object)
                    {
                        if (_element.Value.TryGetProperty(propertyName, out var result))
                        {
                            return new JsonElementWrapper(result);
                        }
                    }
                }
                return new JsonElementWrapper(null);
            }
        }

        public override string ToString()
        {
            // Returns the raw JSON text, so a string keeps its quotes ("abc" rather than abc); it
            // is empty when no value is present.
            return _element != null ? _element.Value.GetRawText() : string.Empty;
        }
        private readonly JsonElement? _element;
    }

    public static class JsonExtensions
    {
        /// <summary>
        /// A null node or a failed conversion, such as reading a string node as int, gives
        /// default(T).
        /// </summary>
        public static T GetValueOrDefault<T>(this JsonNode node)
        {
            try
            {
                return node == null ? default : node.GetValue<T>();
            }
            catch
            {
                return default;
            }
        }

        /// <summary>
        /// Works like GetValueOrDefault but reports failure; result stays default(T) when it
        /// returns false.
        /// </summary>
        public static bool TryGetValue<T>(this JsonNode node, out T result)
        {
            result = default;
            try
            {
                if (node == null)
                    return false;
                result = node.GetValue<T>();
                return true;
            }
            catch 
            { 
                return false;
            }
        }

        public static bool HasValue(this JsonNode node)
        {
            // Only checks for a node; a JSON null property is represented as a null JsonNode, so
            // it also reads as having no value.
            return node != null;
        }
    }

    /// <summary>
    /// This is not System.Text.Json.Nodes.JsonObject. It owns a JsonDocument that uses pooled
    /// memory, so it must be disposed.
    /// </summary>
    public sealed class JsonObject : IDisposable
    {
        public JsonObject(string json)
        {
            try
            {
                // Invalid JSON throws a JsonException out of the constructor, leaving nothing to
                // dispose.
                _jsonDocument = JsonDocument.Parse(json, default(JsonDocumentOptions));
            }
            catch (Exception)
            {
                throw;
            }
           
        }

        public JsonElementWrapper this[string propertyName]
        {
            get
            {
                // TryGetProperty needs an object root; an array or scalar document throws
                // InvalidOperationException here instead of returning an empty wrapper.
                if (_jsonDocument.RootElement.TryGetProperty(propertyName, out var result))
                {
                    return new JsonElementWrapper(result);
                }
                return new JsonElementWrapper(null);
            }
        }

        public override string ToString()
        {
            return _jsonDocument.RootElement.GetRawText();
        }

        public void Dispose()
        {
            // After this, any wrapper taken from this document throws ObjectDisposedException when
            // accessed.
            _jsonDocument.Dispose();
        }

        private readonly JsonDocument _jsonDocument;
    }
}
