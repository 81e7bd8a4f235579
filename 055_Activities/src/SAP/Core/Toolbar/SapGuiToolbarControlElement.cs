/*
 * Wraps an SAP GUI toolbar control. The constructor reads every button once into a list of tooltip
 * and id pairs. Later lookups by index or tooltip use that list, then press the button or its
 * context button through the control by id. Choosing a context menu item pairs opening a context
 * button with selecting an item by text.
 */
using Activities.Desktop.Core.Sap;
using Activities.SAP.Properties;
using sapfewse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Activities.SAP.Core.Toolbar
{
    [Serializable]
    public class SapGuiToolbarControlElement : SapGuiVComponentElement, IToolbar
    {
        private readonly GuiToolbarControl _guiShell;
        private readonly List<GuiShellToolbarButton> _buttons;

        public SapGuiToolbarControlElement(GuiToolbarControl element) : base(element)
        {
            _guiShell = element;
            // Buttons added to the toolbar after construction are not seen.
            _buttons = GetButtons();
        }

        public void PressToolbarButtonByIndex(int index)
        {
            // Bounds are checked against the filtered list. A negative index passes this check and
            // then fails in the list indexer.
            if (_buttons.Count <= index)
            {
                ThrowExceptionHaveNotIndex(index);
            }
            _guiShell.PressButton(_buttons[index].sapId);

        }

        public void PressToolbarButtonByTooltip(string tooltip)
        {
            GuiShellToolbarButton button;
            // The first button whose tooltip contains the text, compared case-insensitively, wins,
            // so "Save" also matches "Save as" when that comes first.
            button = _buttons.FirstOrDefault(x => x.tooltip.Contains(tooltip, StringComparison.InvariantCultureIgnoreCase));

            if (button == null)
            {
                ThrowExceptionHaveNotTooltip(tooltip);
            }
            _guiShell.PressButton(button.sapId);
        }

        public void ActiveToolbarContextButtonByIndex(int index)
        {
            if (_buttons.Count <= index)
            {
                ThrowExceptionHaveNotIndex(index);
            }
            _guiShell.PressContextButton(_buttons[index].sapId);
        }

        public void ActiveToolbarContextButtonByTooltip(string tooltip)
        {
            GuiShellToolbarButton button;
            button = _buttons.FirstOrDefault(x => x.tooltip.Contains(tooltip, StringComparison.InvariantCultureIgnoreCase));

            if (button == null)
            {
                ThrowExceptionHaveNotTooltip(tooltip);
            }
            _guiShell.PressContextButton(button.sapId);
        }

        public void PressToolbarContextItemByText(string contextMenuName)
        {
            _guiShell.SelectContextMenuItemByText(contextMenuName);
        }

        private List<GuiShellToolbarButton> GetButtons()
        {
            List<GuiShellToolbarButton> list = new List<GuiShellToolbarButton>();
            for (int i = 0; i < _guiShell.ButtonCount; i++)
            {
                var sapId = _guiShell.GetButtonId(i);
                // Buttons with an empty id are skipped, so indexes count only the kept buttons:
                // ids "A", "", "C" make index 1 refer to "C".
                if (!string.IsNullOrEmpty(sapId))
                {
                    string tooltip = _guiShell.GetButtonTooltip(i);
                    list.Add(new GuiShellToolbarButton(tooltip, sapId));
                }
            }
            return list;
        }

        public void PressToolbarContextItemByText(int index, string contextMenuName)
        {
            this.ActiveToolbarContextButtonByIndex(index);
            // Pauses 500 ms after opening the context button, then selects the item by text
            // through the whole toolbar.
            Thread.Sleep(500);
            PressToolbarContextItemByText(contextMenuName);
        }

        public void PressToolbarContextItemByText(string tooltip, string contextMenuName)
        {
            this.ActiveToolbarContextButtonByTooltip(tooltip);

            Thread.Sleep(500);
            PressToolbarContextItemByText(contextMenuName);
        }


        /// <summary>
        /// Marked DoesNotReturn so that button counts as non-null after the null checks above.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DoesNotReturn]
        private void ThrowExceptionHaveNotIndex(int index)
        {
            throw new ArgumentOutOfRangeException(string.Format(Resources.Sap_Toolbar_ElementNotFoundById, index));
        }

        [System.Diagnostics.CodeAnalysis.DoesNotReturn]
        private void ThrowExceptionHaveNotTooltip(string tooltip)
        {
            throw new ArgumentException(string.Format(Resources.Sap_Toolbar_ElementNotFoundByToolTip, tooltip));
        }

    }


}
