/*
 * Reads one named property of an SAP GUI element and returns it as a string in PropertyValue.
 * Option 0 searches for the element by XPath through SapGuiProvider within SearchTimeout seconds,
 * while other options use the supplied Element. The element is highlighted while debugging and its
 * property is then read. Only an element found by option 0 is disposed afterwards.
 */
using System;
using VALVINOR.Core.Attributes;
using Activities.SAP;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Resources = Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Resources.Sap_GetProperty_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Sap_GetProperty_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.Sap_GetProperty_Option0), nameof(Resources.Sap_GetProperty_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.Sap_GetProperty_Option0_Description), nameof(Resources.Sap_GetProperty_Option1_Description))]
    [PathIndex(270, 110)]
    public class GetProperty : BaseSapActivity
    {
        public override void Execute(int? optionID)
        {
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);
            // Blocks on .Result of the timeout helper, which accepts a non-null element within
            // SearchTimeout seconds; Item2 is the element or null.
            UIElement element = optionID switch
            {
                0 => TimeoutHelper.DoWithTimeoutAsync(() =>
                         {
                             // Checked on each delegate call, so pausing or cancelling takes
                             // effect before the next lookup.
                             CheckPauseOrCancel();
                             return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                         }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2,
                _ => Element,
            };

            // A search that returns null and an unset Element both end here with the shared
            // not-found message.
            if (element is null)
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);

            // Waiting on the debug highlight keeps it in sequence before the property read.
            HighliteOnDebugAsync(element).Wait();
            PropertyValue = element.GetProperty(PropertyName);
            // Disposal comes after PropertyValue has been read, and only for an element this
            // activity found itself.
            if (optionID == 0)
                element.Dispose();
        }

        public override string GetRepresentation(int? optionID)
        {
            // Any option other than 0, including null, selects the option 1 text.
            return optionID switch
            {
                0 => Resources.Sap_GetProperty_Option0_Representation,
                _ => Resources.Sap_GetProperty_Option1_Representation,
            };
        }

        /// <summary>
        /// Search limit in seconds for option 0, default 4; it is also passed to the provider.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(Resources.Sap_GetProperty_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetProperty_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired]
        public Desktop.Core.UIElement Element { get; set; }

        /// <summary>
        /// Passed unchanged to the element's GetProperty; required for both options.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Sap_GetProperty_PropertyName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetProperty_PropertyName_Description), typeof(Resources))]
        [IsRequired]
        public string PropertyName { get; set; }

        [LocalizableScreenName(nameof(Resources.Sap_GetProperty_PropertyValue_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetProperty_PropertyValue_Description), typeof(Resources))]
        [IsOut]
        public string PropertyValue { get; set; }
    }
}
