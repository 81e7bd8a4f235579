/*
 * Finds a desktop UI element by XPath and scrolls it in the set direction by a percentage. The
 * element is found through the UIA3 or the MSAA provider, as VisualDesktopProvider selects. The
 * search uses XPath and TimeToSearchElement from the base activity, and each run builds a fresh
 * provider.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Enums;
using VALVINOR.Core.Attributes;

using FlaUI.Core.Tools;

namespace Activities.Desktop
{
    [LocalizableScreenName("Scroll_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("Scroll_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("Scroll_Representation", typeof(Properties.Resources))]
    [Image(typeof(Scroll), "Activities.Desktop.Icons.scroll.svg")]
    [PathIndex(50, 130)]
    [Tags("Windows")]
    public class Scroll : DesktopUISearchWithTimeOutBaseActivity
    {
        [LocalizableScreenName("Scroll_ScrollDirection_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("Scroll_ScrollDirection_Description", typeof(Properties.Resources))]
        public ScrollDirection ScrollDirection { get; set; }

        /// <summary>
        /// Backing field that the setter keeps within 0 to 100.
        /// </summary>
        private int _scrollPercentage;

        [LocalizableScreenName("Scroll_ScrollPercentage_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("Scroll_ScrollPercentage_Description", typeof(Properties.Resources))]
        public int ScrollPercentage
        {
            get
            {
                return _scrollPercentage;
            }
            set
            {
                // Out-of-range input is clamped, not rejected: 150 is stored as 100 and -5 as 0.
                _scrollPercentage = value.Clamp(0, 100);
            }
        }

        public override void Execute(int? optionID)
        {
            // Any provider value other than UIA3 or MSAA matches no case, and the activity does
            // nothing.
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    var uia3Provider = new WindowsDesktopProvider();
                    GetElement(uia3Provider, XPath, TimeToSearchElement)
                    .Scroll(ScrollDirection, ScrollPercentage);
                    break;

                case VisualDesktopProvider.MSAA:
                    var msaaProvider = new WindowsDesktopProviderMSAA();
                    
                    GetElement(msaaProvider, XPath, TimeToSearchElement)
                    .Scroll(ScrollDirection, ScrollPercentage);
                    break;
            }
        }
    }
}
