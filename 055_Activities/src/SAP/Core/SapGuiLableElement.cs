/*
 * Wraps an SAP GUI label. Text and Tooltip are read from the live label on each access and are not
 * cached.
 */
using Activities.Desktop.Core.Sap;
using sapfewse;

namespace Activities.SAP.Core
{
    public class SapGuiLableElement : SapGuiVComponentElement
    {
        private readonly GuiLabel _label;

        public SapGuiLableElement(GuiLabel element) : base(element)
        {
            _label = element;
        }

        public string Text => _label.Text;

        public string Tooltip => _label.Tooltip;
    }
}
