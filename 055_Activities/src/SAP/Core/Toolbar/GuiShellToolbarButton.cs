/*
 * Pairs a toolbar button's tooltip with its SAP id; SapGuiToolbarControlElement fills these when
 * it scans its buttons.
 */
namespace Activities.SAP.Core.Toolbar
{
    public class GuiShellToolbarButton
    {
        public readonly string tooltip;
        public readonly string sapId;

        public GuiShellToolbarButton(string tooltip, string sapId)
        {
            this.tooltip = tooltip;
            this.sapId = sapId;
        }
    }
}
