/*
 * Picks an item from a SAP toolbar's context menu named by ContextMenuName. The item is chosen by
 * Text when Index is -1 and by Index otherwise. It reuses the base class's argument checks, its
 * choice between an XPath search (option 0) and a supplied Element (option 1), and its disposal
 * rule in DisposeElementThatWasFound.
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
    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableOptionList(typeof(Properties.Resources), "Sap_ClickElement_Option0", "Sap_ClickElement_Option1")]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), "Sap_ClickElement_Option0_Description", "Sap_ClickElement_Option1_Description")]
    [Deprecated]
    [PathIndex(270, 70)]
    public class ClicklToolbarContextMenu : ClickToolBarButton
    {
        #region Properties

        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_ContextMenuName_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_ContextMenuName_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsRequired]
        public string ContextMenuName { get; set; }

        #endregion

        /// <summary>
        /// Replaces the base Execute and does not call it. The steps match the base; only the
        /// toolbar call and the error text differ.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Null becomes -1 here as well, so the Index.Value read below cannot fail.
            Index ??= -1;
            ValidateArguments(optionID);

            SapGuiProvider guiProvider = new SapGuiProvider(SearchTimeout);

            UIElement element;
            if (optionID == 0)
            {
                // Same search as the base: CheckPauseOrCancel runs before every attempt, and the
                // search stops at the first non-null element or after SearchTimeout seconds.
                element = TimeoutHelper
                    .DoWithTimeoutAsync(() => { CheckPauseOrCancel(); return guiProvider.GetElementByXPathAsync(XPath, CancellationToken); },
                        elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;
            }
            else
            {
                element = Element;
            }

            if (element == null)
                throw new Exception(Resources.Message_ElementNotFound);

            if (element is IToolbar toolbar)
            {
                // Same test as the base class's Index == -1; a null Index was already replaced
                // above.
                if (Index is -1)
                {
                    toolbar.PressToolbarContextItemByText(Text, ContextMenuName);
                }
                else
                {
                    // Index overload of the same method: the position selects the item within the
                    // menu named by ContextMenuName.
                    toolbar.PressToolbarContextItemByText(Index.Value, ContextMenuName);
                }
            }
            else
            {
                DisposeElementThatWasFound(optionID, element);
                throw new Exception(Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_ErrorNotGridView);
            }

            DisposeElementThatWasFound(optionID, element);
        }

        /// <summary>
        /// Option 0 maps to the first text, and any other value, null included, to the second.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID switch
            {
                0 => Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_Representation_Option0,
                _ => Activities.SAP.Properties.Resources.ClicklToolbarContextMenu_Representation_Option1
            };
        }
    }
}
