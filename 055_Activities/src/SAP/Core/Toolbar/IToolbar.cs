/*
 * Toolbar operations: press buttons by index or tooltip, or press context-menu items named under a
 * button.
 */
namespace Activities.SAP.Core.Toolbar
{
    public interface IToolbar
    {
        void PressToolbarButtonByIndex(int index);

        void PressToolbarButtonByTooltip(string tooltip);

        void PressToolbarContextItemByText(int index, string contextMenuName);

        void PressToolbarContextItemByText(string tooltip, string contextMenuName);
    }
}
