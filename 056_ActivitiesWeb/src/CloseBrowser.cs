/*
 * Closes something through the Browser. Option 1 calls CloseBrowser, and every other option,
 * including null, calls Close. GetRepresentation follows the same split, so option 0 and any
 * unknown value share the Option0 text.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(Resources.CloseBrowser_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.CloseBrowser_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.CloseBrowser_Option0), nameof(Resources.CloseBrowser_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.CloseBrowser_Option0_Description), nameof(Resources.CloseBrowser_Option1_Description))]
    [Image(typeof(CloseBrowser), "Activities.Web.Icons.close_browser.svg")]
    [PathIndex(40, 180)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsApps, PlatformCompatibilityTypes.Citrix)]
    public class CloseBrowser : ABrowserActivity
    {
        public override void Execute(int? optionID)
        {
            // Only the exact value 1 selects CloseBrowser. A null optionID compares as false and
            // falls through to Close.
            if(optionID == 1)
            {
                Browser.CloseBrowser();
            }
            else
            {
                Browser.Close();
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            if(optionID == 1)
            {
                return Resources.CloseBrowser_Representation_Option1;
            }

            // Also returned for null and for any option other than 1.
            return Resources.CloseBrowser_Representation_Option0;
        }
    }
}
