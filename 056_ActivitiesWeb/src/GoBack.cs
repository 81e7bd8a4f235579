/*
 * Asks the activity's browser to go back in its history, passing a timeout converted from seconds
 * to milliseconds.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableScreenName("GoBack_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("GoBack_Representation", typeof(Resources))]
    [LocalizableDescription("GoBack_Description", typeof(Resources))]
    [LocalizablePath("WebTabsActivity_Path", typeof(Resources))]
    [Image(typeof(GoBack), "Activities.Web.Icons.go_back.svg")]
    [PathIndex(40, 30, 40)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class GoBack : ABrowserActivity
    {
        /// <summary>
        /// Seconds, default 10; 10 becomes 10000 milliseconds in the GoBack call, and 0 passes a
        /// zero timeout.
        /// </summary>
        [LocalizableScreenName("GoBack_Timeout_ScreenName", typeof(Resources))]
        [LocalizableDescription("GoBack_Timeout_Description", typeof(Resources))]
        public int Timeout { get; set; } = 10;

        public override void Execute(int? optionID)
        {
            // Exceptions from the browser are not caught and end the activity.
            this.Browser.GoBack(Timeout * 1000);
        }
    }
}
