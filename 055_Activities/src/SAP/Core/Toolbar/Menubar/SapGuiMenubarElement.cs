/*
 * Wraps the SAP GUI menu bar. Top-level menus are found by index or by a case-insensitive text
 * fragment. The PressToolbarContextItemByText overloads then select a child of that menu through
 * SapGuiMenuElement. Its own FindContextItemByName returns null when nothing matches, and
 * GetMenuItemByName turns that into ArgumentException.
 */
using Activities.Desktop.Core.Sap;
using Activities.SAP.Properties;
using sapfewse;

using System;
using System.Linq;

namespace Activities.SAP.Core.Toolbar.Menubar
{
    public class SapGuiMenubarElement : SapGuiVComponentElement, IToolbar
    {
        private GuiMenubar _guiMenubar;

        public SapGuiMenubarElement(GuiMenubar element) : base(element)
        {
            _guiMenubar = element;
        }

        public void PressToolbarButtonByIndex(int index)
        {
            throw new NotImplementedException();
        }

        public void PressToolbarButtonByTooltip(string tooltip)
        {
            throw new NotImplementedException();
        }

        public SapGuiMenuElement GetMenuItemByIndex(int indx)
        {
            GuiComponentCollection gc = _guiMenubar.Children;

            // An index equal to or above the child count throws ArgumentOutOfRangeException; with
            // 5 menus, index 5 fails. A child that is not a GuiMenu throws ArgumentException.
            if (_guiMenubar.Children.Count <= indx)
            {
                ThrowExceptionHaveNotIndex(indx);
            }

            if (gc.ElementAt(indx) is GuiMenu guiMenu)
            {
                return new SapGuiMenuElement(guiMenu);
            }
            else
            {
                throw new ArgumentException(Resources.GuiMenubar_NotGuiMenu_Exception);
            }

        }

        public SapGuiMenuElement GetMenuItemByName(string name)
        {
            // Getting null here rather than an exception lets this method raise the message that
            // names the missing menu.
            var guiMenu = FindContextItemByName(name);
            if (guiMenu == null)
            {
                ThrowExceptionHaveNotName(name);
            }
            return guiMenu;
        }

        public void PressToolbarContextItemByText(int index, string contextMenuName)
        {
            // The top menu is not selected first; the child is looked up and selected from it
            // directly.
            SapGuiMenuElement guiMenu = GetMenuItemByIndex(index);
            SelectContextItemByTooltip(guiMenu, contextMenuName);
        }

        public void PressToolbarContextItemByText(string tooltip, string contextMenuName)
        {
            SapGuiMenuElement guiMenu = GetMenuItemByName(tooltip);
            SelectContextItemByTooltip(guiMenu, contextMenuName);
        }


        public void SelectContextItemByTooltip(SapGuiMenuElement guiMenu, string name)
        {
            guiMenu.SelectContextItemByTooltip(name);
        }

        public SapGuiMenuElement FindContextItemByName(string name)
        {
            foreach (GuiMenu menuElement in _guiMenubar.Children)
            {
                // Returns the first changeable menu whose text contains name, compared
                // case-insensitively.
                if (menuElement.Text.Contains(name, StringComparison.InvariantCultureIgnoreCase) && menuElement.Changeable)
                {
                    return new SapGuiMenuElement(menuElement);
                }
            }
            return null;
        }


        /// <summary>
        /// DoesNotReturn tells nullable analysis that code after these calls is unreachable, so
        /// values checked just before them count as non-null afterwards.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DoesNotReturn]
        private void ThrowExceptionHaveNotIndex(int index)
        {
            throw new ArgumentOutOfRangeException(string.Format(Resources.Sap_Toolbar_ElementNotFoundById, index));
        }

        [System.Diagnostics.CodeAnalysis.DoesNotReturn]
        private void ThrowExceptionHaveNotName(string tooltip)
        {
            throw new ArgumentException(string.Format(Resources.Sap_Toolbar_ElementNotFoundByToolTip, tooltip));
        }

    }
}
