/*
 * Selects an entry by key in a SAP GUI combo box. Option 0 finds the box by polling XPath until
 * SearchTimeout seconds pass, and any other option uses the Element property. An element that is
 * not a combo box raises InvalidOperationException, and a null element raises the shared
 * element-not-found exception. Only an element found by the search is disposed, after the entry is
 * selected.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using Activities.SAP.Properties;
using static Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Sap_SetSelectedComboBoxEntry_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Sap_SetSelectedComboBoxEntry_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Sap_GetText_Option0), nameof(Sap_GetText_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Sap_GetText_Option0_Description), nameof(Sap_GetText_Option1_Description))]
    [PathIndex(270, 130)]
    public class SetSelectedComboBoxEntry : BaseSapActivity
    {
        #region Properties

        [LocalizableScreenName(nameof(Sap_SetSelectedComboBoxEntry_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Sap_SetSelectedComboBoxEntry_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(Sap_SetSelectedComboBoxEntry_EntryKey_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Sap_SetSelectedComboBoxEntry_EntryKey_Description), typeof(Resources))]
        [IsRequired(true)]
        public string EntryKey { get; set; }

        #endregion

        public override void Execute(int? optionID)
        {
            var provider = new SapGuiProvider(SearchTimeout);

            // Any option other than 0, null included, takes the element from the Element property.
            var useElementSelector = optionID is 0;
            UIElement element;
            if (useElementSelector)
            {
                (_, element) = TimeoutHelper.DoWithTimeoutAsync(() =>
                {
                    CheckPauseOrCancel();

                    return provider.GetElementByXPathAsync(XPath, CancellationToken);
                },
                    (elem) => elem != null,
                    TimeSpan.FromSeconds(SearchTimeout)).Result;
            }
            else
            {
                element = Element;
            }
            HighliteOnDebugAsync(element).Wait();

            // The type test checks the combo box case first, so a non-null element of another type
            // and a null element each get their own exception.
            if (element is SapGuiComboBoxElement comboBox)
            {
                // EntryKey is passed through unchanged; how it is matched is up to SelectEntry.
                comboBox.SelectEntry(EntryKey);
            }
            else if (element != null)
            {
                throw new InvalidOperationException(Resources.Exception_ElementIsNotComboBox);
            }
            else
            {
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }

            // Only the element this method found by XPath is disposed; a caller-supplied Element
            // is left as it is.
            if (useElementSelector)
            {
                element.Dispose();
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            return optionID is 0 ? Resources.Sap_SetSelectedComboBoxEntry_Representation_Option0 : Resources.Sap_SetSelectedComboBoxEntry_Representation_Option1;
        }
    }
}
