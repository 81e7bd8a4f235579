using VisualProvider;

namespace Web.Core
{
    /// <summary>
    /// An element the user picked in the browser: its absolute and relative XPath, outer HTML and
    /// identifying attributes, and (when captured) a base64 screenshot.
    /// </summary>
    public class WebElementData : VisualElementData
    {
        public string OuterHTML { get; }

        public string RelXPath { get; }

        public string Id { get; }

        public string Class { get; }

        public string Name { get; }

        public string ScreenShotBase64 { get; set; }

        public WebElementData(string xpath, string outerHTML, string relXpath, string id, string @class, string name)
            : base(xpath)
        {
            OuterHTML = outerHTML;
            RelXPath = relXpath;
            Id = id;
            Class = @class;
            Name = name;
        }
    }
}
