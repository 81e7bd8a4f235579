/*
 * Presses one button on a SAP GUI toolbar, finding the toolbar either by an XPath search or by
 * taking the Element property, depending on the option. Execute validates the arguments first,
 * then resolves and highlights the element. It then presses the button by tooltip Text when Index
 * is -1, or by Index otherwise. An element obtained by search is disposed after use, even when it
 * is not a toolbar; an element supplied through Element is not disposed here.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using Activities.SAP.Core.Toolbar;
using Activities.SAP.Properties;
using VALVINOR.Core.Attributes;
using System;

namespace Activities.Desktop.SAP
{
    [LocalizableScreenName("ClickToolBarButton_ScreenName", typeof(Resources))]
    [LocalizableDescription("ClickToolBarButton_Description", typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), "Sap_ClickElement_Option0", "Sap_ClickElement_Option1")]
    [LocalizableOptionsDescriptions(typeof(Resources), "Sap_ClickElement_Option0_Description", "Sap_ClickElement_Option1_Description")]
    [PathIndex(270, 80)]
    public class ClickToolBarButton : BaseSapActivity
    {
        [LocalizableScreenName("ClickElement_Element_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("ClickElement_Element_Description", typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        [LocalizableScreenName("ClickToolBarButton_Text_ScreenName", typeof(Resources))]
        [LocalizableDescription("ClickToolBarButton_Text_Description", typeof(Resources))]
        public string Text { get; set; }

        [LocalizableScreenName("XPathSearchBaseActivity_SearchTimeout_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("XPathSearchBaseActivity_SearchTimeout_Description", typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// -1 means no index is set. For example, Index 2 calls PressToolbarButtonByIndex(2) and
        /// ignores Text, while Index -1 with Text set presses the button by tooltip.
        /// </summary>
        [LocalizableScreenName("ClickToolBarButton_Index_ScreenName", typeof(Resources))]
        [LocalizableDescription("ClickToolBarButton_Index_Description", typeof(Resources))]
        public int? Index { get; set; } = -1;

        public override void Execute(int? optionID)
        {
            // Without this reset, a null Index would fail the -1 comparison below and reach
            // Index.Value, which throws InvalidOperationException.
            Index ??= -1; //To avoid null exception for old code

            // Runs before the SapGuiProvider is created, so a missing Text or Index, Element or
            // XPath fails without starting any search.
            ValidateArguments(optionID);

            SapGuiProvider sapGuiProvider = new SapGuiProvider(SearchTimeout);
            UIElement element;

            // Option 0 searches by XPath. The delegate checks for pause or cancel on each call, a
            // non-null element counts as success, and SearchTimeout is both the provider's setting
            // and the limit in seconds. Item2 of the blocking Result is the element.
            if (optionID.HasValue && optionID == 0)
            {
                element = TimeoutHelper.DoWithTimeoutAsync(
                    () =>
                    {
                        CheckPauseOrCancel();
                        return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                    },
                    elem => elem != null,
                    TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;
            }
            else
            {
                element = Element;
            }

            // Catches both a search that ended without an element and an Element property that was
            // never set.
            if (element == null)
            {
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }

            HighliteOnDebugAsync(element).Wait();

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
                // Disposed before throwing, because the throw skips the disposal at the end of
                // Execute.
                DisposeElementThatWasFound(optionID, element);

                throw new Exception(Resources.ClickToolBarButton_Error_DoesNotSupportedWorkWithToolbar);
            }

            DisposeElementThatWasFound(optionID, element);
        }

        /// <summary>
        /// Disposes only under option 0, where the element came from the XPath search.
        /// </summary>
        internal void DisposeElementThatWasFound(int? optionID, UIElement element)
        {
            if (optionID.HasValue && optionID == 0)
                element.Dispose();
        }

        internal void ValidateArguments(int? optionID)
        {
            // At least one selector is required: an Index other than -1, or a non-empty Text.
            if (Index == -1 && string.IsNullOrEmpty(Text))
            {
                throw new Exception(Resources.ClickToolBarButton_ErrorTextOrIndex);
            }

            if (optionID.HasValue && optionID == 1)
            {
                if (Element is null)
                {
                    throw new Exception(Resources.ClickToolBarButton_ErrorElementNull);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(XPath))
                {
                    throw new Exception(Resources.ClickToolBarButton_ErrorXpathNull);
                }
            }
        }

        /// <summary>
        /// Option 0 selects the XPath representation; any other value, including null, selects the
        /// other one.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID == 0 ? Resources.ClickToolBarButton_Representation_Option0 : Resources.ClickToolBarButton_Representation_Option1;
        }

    }
}
