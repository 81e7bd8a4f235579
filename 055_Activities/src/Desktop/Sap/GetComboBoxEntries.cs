/*
 * Reads the entries of an SAP GUI combo box and stores them in Entries as string key/value pairs.
 * Option 0 finds the element by XPath through SapGuiProvider within SearchTimeout seconds. Any
 * other option, including null, uses the caller-supplied Element. The element must be a
 * SapGuiComboBoxElement; otherwise the exception tells a missing element apart from one of the
 * wrong type. An element found by option 0 is disposed in a finally block, so it is released even
 * when the type check throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Core.Attributes;
using Activities.SAP;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Resources = Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Resources.Sap_GetComboBoxEntries_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Sap_GetComboBoxEntries_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.Sap_GetText_Option0), nameof(Resources.Sap_GetText_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.Sap_GetText_Option0_Description), nameof(Resources.Sap_GetText_Option1_Description))]
    [PathIndex(270, 120)]
    public class GetComboBoxEntries : BaseSapActivity
    {
        public override void Execute(int? optionID)
        {
            // The provider receives the same timeout that later bounds the search.
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);

            // For option 0 the code blocks on .Result of the timeout helper, passing elem != null
            // as the acceptance test and SearchTimeout seconds as the limit. Item2 of the result
            // is taken as the element and can still be null.
            UIElement element = optionID switch
            {
                0 => TimeoutHelper.DoWithTimeoutAsync(() =>
                         {
                             // Runs each time the helper calls the delegate, so a pause or cancel
                             // request is checked before every XPath lookup.
                             CheckPauseOrCancel();
                             return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                         }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2,
                _ => Element,
            };

            try
            {
                if (element is not SapGuiComboBoxElement comboBoxElement)
                {
                    // A null element also fails the type pattern, so null is tested here to report
                    // "not found" rather than "not a combo box".
                    if (element is null)
                        throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                    else
                        throw new InvalidOperationException(Resources.Exception_ElementIsNotComboBox);
                }

                // ToList materializes the entries into a new list that is assigned to the output
                // property.
                Entries = comboBoxElement.Entries.ToList();
            }
            finally
            {
                // Only an element this call looked up is disposed; a caller-supplied Element
                // (option 1 or null) stays usable afterwards.
                if (optionID == 0)
                    element?.Dispose();
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // Option 0 maps to its own representation string; every other value, null included,
            // falls through to the option 1 string.
            return optionID switch
            {
                0 => Resources.Sap_GetComboBoxEntries_Representation_Option0,
                _ => Resources.Sap_GetComboBoxEntries_Representation_Option1,
            };
        }

        /// <summary>
        /// Search limit in seconds for option 0, the only branch that reads it; the default of 4
        /// becomes TimeSpan.FromSeconds(4).
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Required input for the non-search option; this activity never disposes it.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Sap_GetComboBoxEntries_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetComboBoxEntries_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired]
        public Desktop.Core.UIElement Element { get; set; }

        [LocalizableScreenName(nameof(Resources.Sap_GetComboBoxEntries_Entries_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetComboBoxEntries_Entries_Description), typeof(Resources))]
        [IsOut]
        public List<KeyValuePair<string, string>> Entries { get; set; }
    }
}
