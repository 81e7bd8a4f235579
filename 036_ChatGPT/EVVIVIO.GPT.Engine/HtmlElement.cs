using System.Text.Json;

namespace EVVIVIO.GPT.Engine.Core
{
    /// <summary>
    /// An element of a web page as the smart web activities' page script lists it: a JSON array of
    /// objects with xpath, type (tag name), parent (the parent's xpath) and text. Id is set by the
    /// caller and is what the engine answers with.
    /// </summary>
    public class HtmlElement
    {
        public string Id { get; set; }

        public string XPath { get; set; }

        public string Type { get; set; }

        public string Parent { get; set; }

        public string Text { get; set; }

        public static HtmlElement[] GetHtmlElements(string content) => string.IsNullOrWhiteSpace(content)
            ? Array.Empty<HtmlElement>()
            : JsonSerializer.Deserialize<HtmlElement[]>(content, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? Array.Empty<HtmlElement>();
    }
}

namespace EVVIVIO.GPT.Engine.Exceptions
{
    /// <summary>The model's answer cannot be used (e.g. it did not call a function).</summary>
    public class GPTEngineException(string message) : Exception(message);
}
