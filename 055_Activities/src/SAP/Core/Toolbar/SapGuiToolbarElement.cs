/*
 * Wraps a plain SAP GUI toolbar and presses child buttons, obtained from GetChildElements, by
 * index or by tooltip.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Core.Sap;
using sapfewse;
using System;
using System.Linq;

namespace Activities.SAP.Core.Toolbar
{
    public class SapGuiToolbarElement : SapGuiVComponentElement, IToolbar
    {
        private readonly GuiToolbar _guiToolbar;

        public SapGuiToolbarElement(GuiToolbar element) : base(element)
        {
            _guiToolbar = element;
        }

        public void PressToolbarButtonByIndex(int index)
        {
            GetChildElements()[index].Click();
        }

        public void PressToolbarButtonByTooltip(string tooltip)
        {
            // An exact tooltip match is preferred. Only if there is none is the child list fetched
            // again and searched for a case-sensitive substring; if that also fails,
            // InvalidOperationException is thrown. Only children that are SapGuiVComponentElement
            // are considered, and the chosen one is disposed after the click.
            using var element = GetChildElements().OfType<SapGuiVComponentElement>().FirstOrDefault(x => x.Tooltip == tooltip)
                        ?? GetChildElements().OfType<SapGuiVComponentElement>().FirstOrDefault(x => x.Tooltip.Contains(tooltip))
                        ?? throw new InvalidOperationException(string.Format(Properties.Resources.Sap_Toolbar_ElementNotFoundByToolTip, tooltip));
            element.Click();
        }

        public void PressToolbarContextItemByText(string contextMenuName)
        {
            throw new NotImplementedException();
        }

        public void PressToolbarContextItemByText(int index, string contextMenuName)
        {
            throw new NotImplementedException();
        }

        public void PressToolbarContextItemByText(string tooltip, string contextMenuName)
        {
            throw new NotImplementedException();
        }
    }
}
