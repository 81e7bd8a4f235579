/*
 * Clicks a page element picked by a language-model engine from a plain-text description. Execute
 * checks the engine, description and timeout, waits for the page to load, and collects the page's
 * HTML elements through HtmlElementManager. It then asks GPTEngine.FindClickableElement for the id
 * that matches ElementDescription, logs that element's XPath, resolves the id to a live web
 * element and clicks it. Any failed check or failed lookup throws, and then nothing is clicked.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Activities.Web;
using Activities.SmartWeb;
using Activities.SmartWeb.Activities;
using Activities.SmartWeb.Properties;
using NLog;
using Web.Core;

namespace Activities.SmartWeb
{
    [LocalizableScreenName(nameof(Resources.SmartClick_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SmartClick_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SmartClick_Representation), typeof(Resources))]
    public sealed class SmartClick : ABrowserWithGPTEngineActivity
    {
        [LocalizableScreenName(nameof(Resources.SmartClick_ElementDescription_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SmartClick_ElementDescription_Description), typeof(Resources))]
        [IsRequired(true)]
        [VisualProviderAttribute(typeof(SmartWebProvider))]
        public string ElementDescription { get; set; }

        public override void Execute(int? optionID)
        {
            if (GPTEngine == null)
            {
                throw new PropertyException(nameof(GPTEngine), Resources.SmartClick_Message_GPTEngineIsNull);
            }

            if (string.IsNullOrWhiteSpace(ElementDescription))
            {
                throw new PropertyException(nameof(ElementDescription), Resources.SmartClick_Message_ElementDescriptionIsEmpty);
            }

            if (TimeoutSeconds <= 0)
            {
                throw new PropertyException(nameof(TimeoutSeconds), Resources.SmartClick_Message_TimeoutSecondsInvalid);
            }

            // This one token is passed to the page-load wait, the element scan, the engine query,
            // the element lookup and the click, so all of them draw on the same
            // TimeoutMilliseconds budget.
            CancellationToken timeoutToken = CancellationToken.WithTimeout(TimeSpan.FromMilliseconds(TimeoutMilliseconds)).Token;

            Browser.WaitLoad(timeoutToken, TimeoutMilliseconds);

            var htmlElementManager = new Helpers.HtmlElementManager(Browser, TimeoutMilliseconds);

            var htmlElements = htmlElementManager.GetHtmlElements(timeoutToken);

            // Result blocks until the engine answers; if the task faults, the error comes out
            // wrapped in an AggregateException.
            var elementId = GPTEngine.FindClickableElement(htmlElements, ElementDescription, timeoutToken).Result;

            // A blank id means the engine matched nothing, so the activity stops before touching
            // the page.
            if (string.IsNullOrWhiteSpace(elementId))
            {
                throw new Exception(string.Format(Resources.SmartClick_Message_ElementNotFound, ElementDescription));
            }

            // If the returned id is not in the scanned list, this is null and the log line shows
            // an empty XPath, but execution still goes on to the lookup below.
            var foundHtmlElementXPath = htmlElements.FirstOrDefault(x => x.Id == elementId)?.XPath;

            var responseMessage = string.Format(Resources.SmartClick_Message_ResponseFromLLM, foundHtmlElementXPath);

            Logger.Write(LogLevel.Debug, responseMessage);

            // The id is resolved a second time against the live page; if that fails, the error is
            // the same not-found message.
            var webElement = htmlElementManager.GetWebElement(elementId, timeoutToken);

            if (webElement == null)
            {
                throw new Exception(string.Format(Resources.SmartClick_Message_ElementNotFound, ElementDescription));
            }

            webElement.Click(10000, timeoutToken);
        }
    }
}
