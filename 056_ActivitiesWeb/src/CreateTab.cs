/*
 * Opens a new tab in the Browser inherited from ABrowserActivity. It takes no options and produces
 * no output.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;
using Web.Core;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(Resources.CreateTab_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.CreateTab_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.CreateTab_Description), typeof(Resources))]
    [LocalizablePath(nameof(Resources.WebTabsActivity_Path), typeof(Resources))]
    [Image(typeof(CreateTab), "Activities.Web.Icons.create_tab.svg")]
    [PathIndex(40, 30, 30)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsApps, PlatformCompatibilityTypes.Citrix)]
    public class CreateTab : ABrowserActivity
    {
        public override void Execute(int? optionID)
        {
            // CreateTab does not hide Browser, so base.Browser is the same required property shown
            // in the designer.
            base.Browser.CreateTab();
        }
    }
}
