/*
 * Highlights an SAP GUI element on screen for a configured number of seconds. Option 0 finds the
 * element by XPath through SapGuiProvider within SearchTimeout seconds, and other options use the
 * supplied Element. The duration passed to Highlight is Seconds scaled by the shared
 * DurationOfSecond factor. An element found by option 0 is disposed once Highlight returns.
 */
using System;
using VALVINOR.Core.Attributes;
using Activities.SAP;
using Activities.Desktop.Core.Helpers;
using Resources = Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Resources.Sap_HighlightElement_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Sap_HighlightElement_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.Sap_HighlightElement_Option0), nameof(Resources.Sap_HighlightElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.Sap_HighlightElement_Option0_Description), nameof(Resources.Sap_HighlightElement_Option1_Description))]
    [PathIndex(270, 50)]
    public class HighlightElement : BaseSapActivity
    {
        public override void Execute(int? optionID)
        {
            // The provider gets the same timeout that bounds the search below.
            var sapGuiProvider = new Core.Sap.SapGuiProvider(SearchTimeout);
            // Option 0 blocks on .Result of the timeout helper with elem != null as the acceptance
            // test; Item2 is the element or null.
            Desktop.Core.UIElement element = optionID switch
            {
                0 => TimeoutHelper.DoWithTimeoutAsync(() =>
                         {
                             // Runs on each delegate call, so pause or cancel is checked before
                             // every lookup.
                             CheckPauseOrCancel();
                             return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                         }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2,
                _ => Element,
            };

            // Null here means either the search ended without a match or Element was not set.
            if (element is null)
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);

            // Seconds is multiplied by DurationOfSecond before it is passed to Highlight. If
            // Seconds is left unset it is 0, and so is the product.
            element.Highlight(Seconds * DesktopUIXPathSearchBaseActivity.DurationOfSecond);
            // Disposed after the highlight call, and only when the element came from the search.
            if (optionID == 0)
                element.Dispose();
        }

        public override string GetRepresentation(int? optionID)
        {
            // Option 0 has its own string; any other value, including null, uses the option 1
            // string.
            return optionID switch
            {
                0 => Resources.Sap_HighlightElement_Option0_Representation,
                _ => Resources.Sap_HighlightElement_Option1_Representation,
            };
        }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.HighlightElement_Element_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.HighlightElement_Element_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public Desktop.Core.UIElement Element { get; set; }

        /// <summary>
        /// Carries no Options tag and is read by both branches; an int property, so it is 0 until
        /// set.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.HighlightElement_Seconds_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.HighlightElement_Seconds_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public int Seconds { get; set; }
    }
}
