/*
 * Wraps an SAP GUI menu and can select it or one of its direct child menus, found by text.
 */
using Activities.Desktop.Core.Sap;

using sapfewse;
using System;
using System.Linq;

namespace Activities.SAP.Core.Toolbar.Menubar
{
    public class SapGuiMenuElement : SapGuiVComponentElement
    {
        GuiMenu _guiMenu;

        public SapGuiMenuElement(GuiMenu element) : base(element)
        {
            _guiMenu = element;
        }

        public void Select()
        {
            _guiMenu.Select();
        }

        public void SelectContextItemByTooltip(string name)
        {
            // Matches on the item's Text, not its tooltip, and throws ArgumentException when
            // nothing matches.
            FindContextItemByName(name, StringComparison.InvariantCultureIgnoreCase).Select();
        }

        public SapGuiMenuElement FindContextItemByName(string name, StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
        {
            foreach (GuiMenu menuElement in _guiMenu.Children)
            {
                // The first changeable child whose text contains name wins, so searching "save"
                // matches "Save as" when that comes first. Items whose Changeable is false are
                // passed over.
                if (menuElement.Text.Contains(name, stringComparison) && menuElement.Changeable)
                {
                    return new SapGuiMenuElement(menuElement);
                }
            }
            throw new ArgumentException(string.Format(Properties.Resources.Sap_Toolbar_ElementNotFoundByToolTip, name));
        }

    }
}
