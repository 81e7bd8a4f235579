/*
 * Presses a button on a SAP toolbar, picked either by tooltip text or by index. Option 0 searches
 * for the toolbar by XPath and repeats the search until an element comes back or SearchTimeout
 * seconds pass. Option 1 uses the Element set by the caller. An Index of -1, the default and also
 * the value that replaces null, means the button is picked by Text. An element found by XPath is
 * disposed after the press, or before the error when it is not a toolbar, while a caller-supplied
 * element is never disposed here.
 */
using System;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP.Core;
using Activities.SAP.Core.Toolbar;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;

namespace Activities.SAP
{
    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.ClickToolBarButton_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.ClickToolBarButton_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableOptionList(typeof(Properties.Resources), "Sap_ClickElement_Option0", "Sap_ClickElement_Option1")]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), "Sap_ClickElement_Option0_Description", "Sap_ClickElement_Option1_Description")]
    [Deprecated]
    [PathIndex(270, 80)]
    public class ClickToolBarButton : BaseSapActivity
    {
        #region Properties

        /// <summary>
        /// Used with option 1; ValidateArguments rejects null in that case.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Element_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Element_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options((int)Sap_ClickElement.Second)]
        [IsRequired]
        public UIElement Element { get; set; }
        
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.ClickToolBarButton_Text_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.ClickToolBarButton_Text_Description), typeof(Activities.SAP.Properties.Resources))]
        public string Text { get; set; }

        /// <summary>
        /// Measured in seconds. It is passed to the SapGuiProvider constructor and is also the
        /// overall time window for the repeated XPath search.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options((int)Sap_XpathPropertyVariant.First)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// -1 selects by Text. Any other value goes to PressToolbarButtonByIndex.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.ClickToolBarButton_Index_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.ClickToolBarButton_Index_Description), typeof(Activities.SAP.Properties.Resources))]
        public int? Index { get; set; } = -1;

        #endregion

        public override void Execute(int? optionID)
        {
            // Turns null into -1 before validation, so null acts like -1 and the later Index.Value
            // cannot fail.
            Index ??= -1;
            ValidateArguments(optionID);
            
            SapGuiProvider guiProvider = new SapGuiProvider(SearchTimeout);

            UIElement element;
            if (optionID == 0)
            {
                // Each attempt first calls CheckPauseOrCancel, so a pause or cancel request is
                // handled between attempts. .Result blocks this synchronous Execute until the
                // helper completes, and the element is read from Item2.
                element = TimeoutHelper
                    .DoWithTimeoutAsync(() => { CheckPauseOrCancel(); return guiProvider.GetElementByXPathAsync(XPath, CancellationToken); },
                        elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;
            }
            else
            {
                element = Element;
            }

            // With option 1, a null Element was already rejected in ValidateArguments. A null here
            // comes from an XPath search that gave nothing, or from Element when optionID is
            // neither 0 nor 1.
            if (element == null)
                throw new Exception(Resources.Message_ElementNotFound);
           
            // Only elements that implement IToolbar can have their buttons pressed.
            if (element is IToolbar toolbar)
            {
                if (Index == -1)
                {
                    toolbar.PressToolbarButtonByTooltip(Text);
                }
                else
                {
                    toolbar.PressToolbarButtonByIndex(Index.Value);
                }
            }
            else
            {
                // Disposes first so an element found by XPath is also released on this error path.
                DisposeElementThatWasFound(optionID, element);
                throw new Exception(Activities.SAP.Properties.Resources.ClickToolBarButton_Error_DoesNotSupportedWorkWithToolbar);
            }

            DisposeElementThatWasFound(optionID, element);
        }

        /// <summary>
        /// Only option 0 obtained the element by searching, so only then is it disposed. With any
        /// other option the element is the caller's Element property. ClicklToolbarContextMenu uses
        /// this method too.
        /// </summary>
        internal void DisposeElementThatWasFound(int? optionID, UIElement element)
        {
            if (optionID == 0)   
                element.Dispose();
        }

        /// <summary>
        /// Text is required when Index is -1. Option 1 requires Element, and every other option,
        /// null included, requires XPath. For example, optionID null with an empty XPath throws the
        /// XPath error.
        /// </summary>
        internal void ValidateArguments(int? optionID)
        {
            if (Index == -1 && String.IsNullOrEmpty(Text))
                throw new Exception(Activities.SAP.Properties.Resources.ClickToolBarButton_ErrorTextOrIndex);

            if (optionID == 1)
            {
                if (Element == null)
                    throw new Exception(Activities.SAP.Properties.Resources.ClickToolBarButton_ErrorElementNull);
            }
            else
            {
                if (String.IsNullOrEmpty(XPath))
                    throw new Exception(Activities.SAP.Properties.Resources.ClickToolBarButton_ErrorXpathNull);
            }
        }

        /// <summary>
        /// Option 0 gets the first text; every other value, null included, gets the second.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID switch
            {
                0 => Activities.SAP.Properties.Resources.ClickToolBarButton_Representation_Option0,
                _ => Activities.SAP.Properties.Resources.ClickToolBarButton_Representation_Option1
            };
        }
    }
}
