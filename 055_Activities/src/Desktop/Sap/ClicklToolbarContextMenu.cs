/*
 * Presses an item in a SAP GUI toolbar's context menu. Option 0 finds the toolbar by polling XPath
 * until SearchTimeout runs out, and any other option uses the Element property. The item is picked
 * by Text when Index is -1, otherwise by Index. ContextMenuName is passed in both cases. The
 * element goes to DisposeElementThatWasFound when the press succeeds and also when the element
 * turns out not to be a toolbar.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP.Core.Toolbar;
using Activities.SAP.Properties;
using static Activities.SAP.Properties.Resources;

namespace Activities.Desktop.SAP
{
    [LocalizableScreenName(nameof(ClicklToolbarContextMenu_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(ClicklToolbarContextMenu_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Sap_ClickElement_Option0), nameof(Sap_ClickElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Sap_ClickElement_Option0_Description), nameof(Sap_ClickElement_Option1_Description))]
    [PathIndex(270, 70)]
    public class ClicklToolbarContextMenu : ClickToolBarButton
    {
        #region Properties

        [LocalizableScreenName(nameof(ClicklToolbarContextMenu_ContextMenuName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(ClicklToolbarContextMenu_ContextMenuName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string ContextMenuName { get; set; }

        #endregion
        public override void Execute(int? optionID)
        {
            //convert
            Index ??= -1;
            //validate
            ValidateArguments(optionID);

            var provider = new SapGuiProvider(SearchTimeout);
            UIElement element;
            // Option 0 polls the SAP GUI provider until it returns a non-null element or
            // SearchTimeout seconds pass; .Result blocks this thread until then.
            if (optionID is 0)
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

            // Null comes from a search that timed out under option 0 or from an unset Element
            // under the other options.
            if (element == null)
            {
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }

            HighliteOnDebugAsync(element).Wait();

            if (element is IToolbar toolbar)
            {
                // For example, with Index null the item is matched by Text, and with Index 2 it is
                // pressed by position 2; ContextMenuName goes to both overloads.
                if (Index == -1)
                    toolbar.PressToolbarContextItemByText(Text, ContextMenuName);
                else
                    toolbar.PressToolbarContextItemByText(Index.Value, ContextMenuName);
            }
            else
            {
                // This exit hands the element to DisposeElementThatWasFound before throwing, just
                // like the success path at the end of the method.
                DisposeElementThatWasFound(optionID, element);
                throw new Exception(Resources.ClicklToolbarContextMenu_ErrorNotGridView);
            }

            DisposeElementThatWasFound(optionID, element);
        }

        public override string GetRepresentation(int? optionID) =>
            (optionID == 0) ? Resources.ClicklToolbarContextMenu_Representation_Option0 : Resources.ClicklToolbarContextMenu_Representation_Option1;

    }
}
