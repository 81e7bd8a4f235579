/*
 * Types text into a page field that a language-model engine locates from a plain-text description.
 * The two options pick the text source: option 0 sends InputText as given, and option 1 sends the
 * plain text held in SecureInputText. Execute checks the engine, description and timeout, waits
 * for the page to load, and scans its HTML elements through HtmlElementManager. It then asks
 * GPTEngine.FindInputElement for the matching id, logs its XPath, resolves the id to a live
 * element and sends the keys. GetRepresentation builds the option's display text from the property
 * names.
 */
using System.Net;
using System.Security;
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
    [LocalizableScreenName(nameof(Resources.SmartInput_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SmartInput_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SmartInput_Representation), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.SmartInput_Option0), nameof(Resources.SmartInput_Option1))]
    public sealed class SmartInput : ABrowserWithGPTEngineActivity
    {
        [LocalizableScreenName(nameof(Resources.SmartInput_ElementDescription_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SmartInput_ElementDescription_Description), typeof(Resources))]
        [IsRequired(true)]
        [VisualProviderAttribute(typeof(SmartWebProvider))]
        public string ElementDescription { get; set; }

        [LocalizableScreenName(nameof(Resources.SmartInput_InputText_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SmartInput_InputText_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired(true)]
        public string InputText { get; set; }

        [LocalizableScreenName(nameof(Resources.SmartInput_SecureInputText_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SmartInput_SecureInputText_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public SecureString SecureInputText { get; set; }

        public override void Execute(int? optionID)
        {
            if (GPTEngine == null)
            {
                throw new PropertyException(nameof(GPTEngine), Resources.SmartInput_Message_GPTEngineIsNull);
            }

            if (string.IsNullOrWhiteSpace(ElementDescription))
            {
                throw new PropertyException(nameof(ElementDescription), Resources.SmartInput_Message_ElementDescriptionIsEmpty);
            }

            if (TimeoutSeconds <= 0)
            {
                throw new PropertyException(nameof(TimeoutSeconds), Resources.SmartInput_Message_TimeoutSecondsInvalid);
            }

            // One shared token limits the page wait, the scan, the engine call and the lookup
            // together, rather than giving each of them its own full timeout.
            CancellationToken timeoutToken = CancellationToken.WithTimeout(TimeSpan.FromMilliseconds(TimeoutMilliseconds)).Token;

            Browser.WaitLoad(timeoutToken, TimeoutMilliseconds);

            var htmlElementManager = new Helpers.HtmlElementManager(Browser, TimeoutMilliseconds);

            var htmlElements = htmlElementManager.GetHtmlElements(timeoutToken);

            // Result blocks on the engine call, and FindInputElement is the input-field query
            // rather than the clickable-element one.
            var elementId = GPTEngine.FindInputElement(htmlElements, ElementDescription, timeoutToken).Result;

            // A blank id means no field matched the description, so the activity throws before any
            // keys are sent.
            if (string.IsNullOrWhiteSpace(elementId))
            {
                throw new Exception(string.Format(Resources.SmartInput_Message_ElementNotFound, ElementDescription));
            }

            // If the id is missing from the scanned list, the XPath is null and the debug line
            // simply shows it as empty.
            var foundHtmlElementXPath = htmlElements.FirstOrDefault(x => x.Id == elementId)?.XPath;

            var responseMessage = string.Format(Resources.SmartInput_Message_ResponseFromLLM, foundHtmlElementXPath);

            Logger.Write(LogLevel.Debug, responseMessage);

            // The id is resolved again against the live page, and a null result is reported with
            // the same not-found message.
            var webElement = htmlElementManager.GetWebElement(elementId, timeoutToken);

            if (webElement == null)
            {
                throw new Exception(string.Format(Resources.SmartInput_Message_ElementNotFound, ElementDescription));
            }

            // Only options 0 and 1 send anything, so with a null or other optionID the element is
            // found but left unchanged.
            switch (optionID)
            {
                case 0:
                    webElement.SendKeys(InputText);
                    break;
                case 1:
                    // NetworkCredential with an empty user name is used only to turn the
                    // SecureString into a plain string for SendKeys.
                    webElement.SendKeys(new NetworkCredential(string.Empty, SecureInputText).Password);
                    break;
            }
        }

        /// <summary>
        /// Fills the option's representation template with the name of the text property and of
        /// ElementDescription; any other optionID gives an empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return string.Format(Resources.SmartInput_Representation_Option0, nameof(InputText), nameof(ElementDescription));
                case 1:
                    return string.Format(Resources.SmartInput_Representation_Option1, nameof(SecureInputText), nameof(ElementDescription));
            }
            return string.Empty;
        }
    }
}
