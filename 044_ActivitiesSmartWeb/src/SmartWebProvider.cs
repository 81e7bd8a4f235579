/*
 * Extends element picking in the designer so that a picked web element also gets a short text
 * description from the GPT engine. SelectElementAsync takes the engine from the Splat locator,
 * requires it to be a PIXGPTEngine with a live connection, and lets the base provider pick the
 * element. DescribeHTMLElement looks the element up again by XPath, finds the best-matching child
 * record, and asks the engine to describe it, sending the other children as context. Normalize
 * then cleans the answer. _engine is set on every selection before DescribeHTMLElement reads it.
 */
using System.Text.RegularExpressions;
using VALVINOR.Enums;
using GPT.Core;
using EVVIVIO.GPT.Engine;
using EVVIVIO.GPT.Engine.Core;
using EVVIVIO.GPT.Engine.Exceptions;
using Splat;
using Web.Core;
using Web.Core.VisualProvider;
using Activities.SmartWeb.Helpers;
using Activities.SmartWeb.Properties;

namespace Activities.SmartWeb
{
    public partial class SmartWebProvider : CompositeWebProvider
    {
        private PIXGPTEngine _engine;


        /// <inheritdoc cref="VisualProviderBase.SelectElementAsync(ElementSelectorOptions, CancellationToken)"/>
        public override async Task<WebElementData> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default)
        {
            var gptEngineProvider = Locator.Current.GetService<IGptEngineProvider>();
            // The cast with as gives null both when no engine is set and when the engine is some
            // other type, so the single check below covers both cases.
            _engine = gptEngineProvider.Engine as PIXGPTEngine;

            if (_engine == null)
            {
                throw new InvalidOperationException(Resources.SmartWebProvider_Message_EvvivioGptServerNotConfigured);
            }

            if(!await _engine.IsConnectionEstablished(cancellationToken))
            {
                throw new InvalidOperationException(Resources.SmartWebProvider_Message_EvvivioGptServerNotConnected);
            }

            // A null pick is passed straight back to the caller, so no engine call is made for it.
            var selectedElement = await base.SelectElementAsync(options, cancellationToken);

            if (selectedElement == null)
            {
                return null;
            }

            var description = await DescribeHTMLElement(selectedElement, cancellationToken);
            // A blank description leaves the caller with the plain base result instead of a
            // SmartWebElementData.
            if (!string.IsNullOrWhiteSpace(description))
            {
                return new SmartWebElementData(selectedElement)
                {
                    Description = description
                };
            }

            return selectedElement;
        }

        private async Task<string> DescribeHTMLElement(WebElementData webElementData, CancellationToken cancellationToken = default)
        {
            await Task.Delay(100);

            var webElements = await GetElementsByXPathAsync(webElementData.XPath, cancellationToken);

            // If the XPath no longer finds anything, the empty string sends SelectElementAsync to
            // its plain-result path.
            if (!webElements.Any())
            {
                return string.Empty;
            }

            var parentElement = webElements.First();

            if (parentElement == null)
            {
                return string.Empty;
            }

            // The child records found under the first match are the candidates for the target and
            // also the context sent to the engine.
            var childHtmlElements = await Helpers.HtmlElementManager.GetChildHtmlElementsAsync(parentElement, cancellationToken);

            HtmlElement targetHtmlElement = null;

            // Sometimes the XPath does not match 100% when fetching the child elements
            // If we don't find an exact match we will just try to find the closest inside the child elements
            var closestMatchSize = 0;
            // An exact XPath match ends the search at once. Otherwise the candidate with the
            // longest shared prefix is kept, and ties keep the earlier one because the test is
            // strict. For example, if prefixes of 3 and then 5 are seen, the second candidate
            // wins, and a later 5 does not replace it. A prefix of 0 never selects anything, so
            // the target can stay null.
            foreach (var htmlElement in childHtmlElements)
            {
                // Exact match
                if (XPathHelper.CompareXPaths(webElementData.XPath, htmlElement.XPath))
                {
                    targetHtmlElement = htmlElement;
                    break;
                }
                else
                {
                    // Try to find the closest match
                    var currentMatchSize = XPathHelper.GetSharedXPathPrefixLength(webElementData.XPath, htmlElement.XPath);

                    if(currentMatchSize > closestMatchSize)
                    {
                        closestMatchSize = currentMatchSize;
                        targetHtmlElement = htmlElement;
                    }
                }
            }

            if (targetHtmlElement == null)
            {
                return string.Empty;
            }

            // Get element datset with exclusion of the target element
            var htmlElementsDataSet = childHtmlElements.Where(x => x != targetHtmlElement).ToArray();

            // The engine gets the target together with its siblings, and its reply goes through
            // Normalize before it is used.
            var webElementDescription = await _engine.DescribeHTMLElement(targetHtmlElement, htmlElementsDataSet, cancellationToken);

            return Normalize(webElementDescription);
        }

        /// <summary>
        /// Replaces every character that is not a letter, number or separator with a space,
        /// squeezes whitespace runs into one space, and trims the result. For example,
        /// "Submit-button (main)!" becomes "Submit button main". A null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string Normalize(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;

            string result = NonAlphanumericRegex().Replace(input, " ");

            result = MultipleSpacesRegex().Replace(result, " ");

            return result.Trim();
        }
        [GeneratedRegex(@"\s+")]
        private static partial Regex MultipleSpacesRegex();
        [GeneratedRegex(@"[^\p{L}\p{N}\p{Z}]")]
        private static partial Regex NonAlphanumericRegex();
    }
}
