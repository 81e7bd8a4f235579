/*
 * Switches the browser to the tab named by TabName. The step has no options, so optionID is
 * ignored, and its display text comes from the LocalizableRepresentation attribute rather than
 * from a GetRepresentation override.
 */
using VALVINOR.Core.Attributes;
using Web.Core.Extensions;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(SwitchToTab_ScreenName), typeof(ActivityResources))]
    [LocalizableRepresentation(nameof(SwitchToTab_Representation), typeof(ActivityResources))]
    [LocalizableDescription(nameof(SwitchToTab_Description), typeof(ActivityResources))]
    [LocalizablePath(nameof(WebTabsActivity_Path), typeof(Properties.Resources))]
    [Image(typeof(SwitchToTab), Resources.ImagesPath + "switch_to_tab.svg")]
    [PathIndex(40, 30, 20)]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.CitrixWindows)]
    public class SwitchToTab : ABrowserActivity
    {
        [LocalizableScreenName(nameof(SwitchToTab_TabName_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(SwitchToTab_TabName_Description), typeof(ActivityResources))]
        [IsRequired]
        public string TabName { get; set; }

        public override void Execute(int? optionID)
        {
            // Locating the tab, and any failure on an unknown tab name, is left entirely to
            // Browser.SwitchToTab; nothing is stored afterwards.
            Browser.SwitchToTab(TabName);
        }
    }
}
