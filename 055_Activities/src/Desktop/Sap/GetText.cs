/*
 * Reads the text of an SAP GUI element into Text. Option 0 finds the element by XPath through
 * SapGuiProvider within SearchTimeout seconds, and any other option uses the supplied Element.
 * After a null check and a debug highlight, the text is read. Only an element found by the search
 * is disposed.
 */
using System;
using VALVINOR.Core.Attributes;
using Activities.SAP;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Resources = Activities.SAP.Properties.Resources;
using Activities.Desktop.Core.Sap;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Resources.Sap_GetText_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Sap_GetText_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.Sap_GetText_Option0), nameof(Resources.Sap_GetText_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.Sap_GetText_Option0_Description), nameof(Resources.Sap_GetText_Option1_Description))]
    [PathIndex(270, 100)]
    public class GetText : BaseSapActivity
    {
        public override void Execute(int? optionID)
        {
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);
            // Blocks on .Result of the timeout helper, which treats a non-null element as success
            // within SearchTimeout seconds; Item2 holds the element or null.
            UIElement element = optionID switch
            {
                0 => TimeoutHelper.DoWithTimeoutAsync(() =>
                         {
                             // Evaluated on every delegate call, so a pause or cancel request is
                             // honoured before each lookup.
                             CheckPauseOrCancel();
                             return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                         }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2,
                _ => Element,
            };

            // Reached both when the search returns null and when Element was left unset for the
            // non-search option.
            if (element is null)
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);

            // Waiting here keeps the debug highlight and the text read in sequence.
            HighliteOnDebugAsync(element).Wait();
            Text = element.GetText();
            // Disposed only after Text is read, and only when this activity obtained the element
            // through the search.
            if (optionID == 0)
                element.Dispose();
        }

        public override string GetRepresentation(int? optionID)
        {
            // Option 0 has its own string; every other value, null included, uses the option 1
            // string.
            return optionID switch
            {
                0 => Resources.Sap_GetText_Option0_Representation,
                _ => Resources.Sap_GetText_Option1_Representation,
            };
        }

        /// <summary>
        /// Read only by option 0, both for the provider and for the TimeSpan limit; default 4
        /// seconds.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Input for the non-search option; the activity never disposes it.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.GetText_Element_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.GetText_Element_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public Desktop.Core.UIElement Element { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.GetText_Text_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.GetText_Text_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [IsOut]
        public string Text { get; set; }
    }
}
