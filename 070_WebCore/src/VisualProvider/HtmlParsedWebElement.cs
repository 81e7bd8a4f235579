using System.Collections.Generic;
using System.Linq;
using VisualProvider;

namespace Web.Core.VisualProvider
{
    /// <summary>
    /// A page (or frame) as a root of the picker's visual tree: its HTML as read from the browser.
    /// </summary>
    public sealed class HtmlParsedWebElement : IVisualElement
    {
        public string Html { get; }

        public WebBrowser Browser { get; }

        private HtmlParsedWebElement(string html, WebBrowser browser)
        {
            Html = html;
            Browser = browser;
        }

        public static HtmlParsedWebElement FromHtml(string html, WebBrowser browser) => new(html, browser);

        /// <summary>
        /// A page root has no parents.
        /// </summary>
        public IEnumerable<IVisualElement> EnumerateParents() => Enumerable.Empty<IVisualElement>();
    }
}
