/*
 * Shared base for key-typing steps: SendKeys obtains the element, highlights it during debug runs,
 * types the text and can check that the text arrived.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Core.Attributes;
using Web.Core;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    public abstract class SendKeysInElementBace : AWebElementActivity
    {
        public void SendKeys(string text, int? optionID, bool checkingValue = false)
        {
            WebElement element = null;
            switch (optionID)
            {
                case 0:
                    element = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
                    break;
                case 1:
                    element = Element;
                    break;
            }

            if (element != null)
            {
                // Highlighting happens only when running in Debug mode with highlight info present
                // and enabled. The delay uses the cancellation token, so cancelling during it
                // makes Wait throw an AggregateException.
                if (RunModeGetter.IsRun && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                {
                    element.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                    Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
                }
                element.SendKeys(text);
                // A substring test: with element text 'Hello abc' and text 'abc' the check passes,
                // and an empty text always passes because IndexOf returns 0.
                if (checkingValue && (element.GetText().IndexOf(text) == -1))
                    throw new Exception(ActivityResources.SendKeysInElement_CheckingValue_Exception);
            }
            else if (!CancellationToken.IsCancellationRequested)
                throw new Exception(ActivityResources.Message_ElementNotFound);
        }

        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return ActivityResources.SendKeysInElement_Representation_Option0;
                default:
                    // Shared by both subclasses; any optionID other than 0 uses this one.
                    return ActivityResources.SendKeysInElement_Representation_Option1;
            }
        }
    }
}
