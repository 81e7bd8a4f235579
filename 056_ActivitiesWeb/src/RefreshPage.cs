/*
 * Reloads the current page in the activity's browser, giving the call a timeout converted from
 * seconds to milliseconds.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableScreenName("RefreshPage_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("RefreshPage_Representation", typeof(Resources))]
    [LocalizableDescription("RefreshPage_Description", typeof(Resources))]
    [LocalizablePath("WebTabsActivity_Path", typeof(Resources))]
    [Image(typeof(RefreshPage), "Activities.Web.Icons.refresh.svg")]
    [PathIndex(40, 30, 60)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class RefreshPage : ABrowserActivity
    {
        /// <summary>
        /// Seconds, default 10; 10 becomes 10000 milliseconds in Execute, and 0 passes a zero
        /// timeout.
        /// </summary>
        [LocalizableScreenName("RefreshPage_Timeout_ScreenName", typeof(Resources))]
        [LocalizableDescription("RefreshPage_Timeout_Description", typeof(Resources))]
        public int Timeout { get; set; } = 10;

        public override void Execute(int? optionID)
        {
            // Any exception from RefreshPage is not caught and ends the activity.
            this.Browser.RefreshPage(Timeout * 1000);
        }
    }
}
