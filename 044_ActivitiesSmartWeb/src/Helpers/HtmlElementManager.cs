/*
 * Extracts a flat list of HTML element descriptions from the current page and maps them back to
 * live browser elements. The first GetHtmlElements call runs a JavaScript resource on each root
 * element, parses the result into HtmlElement objects, gives each one a new GUID id, and caches
 * the list. GetWebElement looks an id up in that cache and finds the matching live element by
 * XPath, so it only works after GetHtmlElements has filled the cache. XPathHelper compares XPaths
 * segment by segment to tell apart several elements that match the same search.
 */
using Activities.SmartWeb.Properties;
using EVVIVIO.GPT.Engine.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Web.Core;

namespace Activities.SmartWeb.Helpers
{
    internal sealed class HtmlElementManager
    {
        private readonly WebBrowser _browser;
        private readonly List<HtmlElement> _cacheElements = [];
        private readonly int _executionDelayInMilliseconds;

        public HtmlElementManager(WebBrowser browser, int executionDelayInMilliseconds)
        {
            _browser = browser ?? throw new ArgumentNullException(nameof(browser));
            // Zero is rejected as well as negative values, so the delay passed to FindElements is
            // always positive.
            if (executionDelayInMilliseconds <= 0)
                throw new ArgumentOutOfRangeException(nameof(executionDelayInMilliseconds), "Must be more then zero");
            _executionDelayInMilliseconds = executionDelayInMilliseconds;
        }

        public HtmlElement[] GetHtmlElements(CancellationToken cancellationToken)
        {
            // The page is scanned only while the cache is empty, so later calls reuse the first
            // result even if the page has changed since then.
            if (!_cacheElements.Any()) FillCache(cancellationToken);

            // Hands out a copy, so callers cannot add or remove entries in the cache.
            return [.. _cacheElements];
        }

        public WebElement GetWebElement(string id, CancellationToken cancellationToken)
        {
            // Ids exist only in this instance's cache, so an id from another manager, or any call
            // made before the cache is filled, returns null.
            var element = _cacheElements.FirstOrDefault(x => x.Id == id);
            if (element == null) return null;

            var elements = _browser.FindElements(element.XPath, ElementSearchBy.XPath, _executionDelayInMilliseconds, () => { }, cancellationToken);
            if (elements.Count == 1) return elements.First();

            // Ids are regenerated on every extraction, so a candidate is matched by type, parent
            // and an equivalent XPath instead of by id.
            foreach (var webElement in elements)
                if (GetChildHtmlElements(webElement).Any(x =>
                        element.Type.Equals(x.Type) && element.Parent.Equals(x.Parent) && XPathHelper.CompareXPaths(element.XPath, x.XPath)))
                    return webElement;

            return null;
        }

        private void FillCache(CancellationToken cancellationToken)
        {
            var rootElements = _browser.FindElements("/*", ElementSearchBy.XPath, _executionDelayInMilliseconds, () => { }, cancellationToken);
            foreach (var webElement in rootElements)
            {
                var htmlElements = GetChildHtmlElements(webElement);
                _cacheElements.AddRange(htmlElements);
            }
        }

        /// <summary>
        /// Blocks the calling thread until the async extraction finishes, and it cannot be
        /// cancelled.
        /// </summary>
        public static HtmlElement[] GetChildHtmlElements(WebElement webElement) =>
            GetChildHtmlElementsAsync(webElement, CancellationToken.None).GetAwaiter().GetResult();

        public static async Task<HtmlElement[]> GetChildHtmlElementsAsync(WebElement webElement, CancellationToken cancellationToken)
        {
            var jsCode = FileResources.jsFunctions;
            // The token only stops the script from starting if cancellation is already requested;
            // once running, the member call is not interrupted.
            var content = await Task.Run(() => webElement.MemberCall(jsCode), cancellationToken).ConfigureAwait(false);

            var childHtmlElements = HtmlElement.GetHtmlElements(content);
            foreach (var element in childHtmlElements)
                element.Id = Guid.NewGuid().ToString();
            return childHtmlElements;
        }
    }

    public static class XPathHelper
    {
        /// <summary>
        /// Two paths are equal when they have the same number of segments and each pair has the
        /// same name, ignoring case, and the same index. A missing index counts as 1, so
        /// "/html/body/div" equals "/HTML[1]/body/div[1]".
        /// </summary>
        public static bool CompareXPaths(string xpath1, string xpath2)
        {
            // Pre-check for null or whitespace strings to return quickly
            if (string.IsNullOrWhiteSpace(xpath1) || string.IsNullOrWhiteSpace(xpath2))
                return false;

            var segments1 = GetXPathSegments(xpath1);
            var segments2 = GetXPathSegments(xpath2);

            // Length comparison before parsing involves further string operations
            if (segments1.Length != segments2.Length)
                return false;

            for (var i = 0; i < segments1.Length; i++)
            {
                var (nodeName1, index1) = ParseSegment(segments1[i]);
                var (nodeName2, index2) = ParseSegment(segments2[i]);

                if (!string.Equals(nodeName1, nodeName2, StringComparison.OrdinalIgnoreCase) || index1 != index2)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Counts matching leading segments, so "/html/body/div[2]" and "/html/body/div[3]" give 2.
        /// </summary>
        public static int GetSharedXPathPrefixLength(string xpath1, string xpath2)
        {
            var segments1 = GetXPathSegments(xpath1);
            var segments2 = GetXPathSegments(xpath2);

            var matchCount = 0;
            var minLength = Math.Min(segments1.Length, segments2.Length);

            for (var i = 0; i < minLength; i++)
            {
                var (nodeName1, index1) = ParseSegment(segments1[i]);
                var (nodeName2, index2) = ParseSegment(segments2[i]);

                if (!string.Equals(nodeName1, nodeName2, StringComparison.OrdinalIgnoreCase) || index1 != index2)
                    break;

                matchCount++;
            }

            return matchCount;
        }

        /// <summary>
        /// Empty entries are dropped, so "//div/" and "/div" both give the single segment "div".
        /// </summary>
        private static string[] GetXPathSegments(string xpath) =>
            xpath.Trim().Split(['/'], StringSplitOptions.RemoveEmptyEntries);

        private static (string NodeName, int Index) ParseSegment(string segment)
        {
            var openBracketPos = segment.IndexOf('[');
            // A name must come before the bracket, and the index must parse as an integer. So
            // "div[3]" gives ("div", 3), while "[2]" or "div[last()]" are kept whole with index 1.
            if (openBracketPos > 0)
            {
                var nodeName = segment[..openBracketPos];
                var closeBracketPos = segment.IndexOf(']', openBracketPos);
                if (closeBracketPos > openBracketPos &&
                    int.TryParse(segment.Substring(openBracketPos + 1, closeBracketPos - openBracketPos - 1), out int index))
                {
                    return (nodeName, index);
                }
            }

            return (segment, 1);
        }
    }
}
