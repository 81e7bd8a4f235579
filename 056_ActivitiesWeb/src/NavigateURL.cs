/*
 * Sends the activity's browser to the given URL, passing a timeout converted from seconds to
 * milliseconds; the URL string is used exactly as entered.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableScreenName("NavigateURL_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("NavigateURL_Representation", typeof(Resources))]
    [LocalizableDescription("NavigateURL_Description", typeof(Resources))]
    [Image(typeof(NavigateURL), "Activities.Web.Icons.navigate_url.svg")]
    [PathIndex(40, 20)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class NavigateURL : ABrowserActivity
    {
        [LocalizableScreenName("NavigateURL_URL_ScreenName", typeof(Resources))]
        [LocalizableDescription("NavigateURL_URL_Description", typeof(Resources))]
        [IsRequired(true)]
        public string URL { get; set; }
        
        /// <summary>
        /// Seconds, default 10, multiplied by 1000 before the Navigate call.
        /// </summary>
        [LocalizableScreenName("NavigateURL_Timeout_ScreenName", typeof(Resources))]
        [LocalizableDescription("NavigateURL_Timeout_Description", typeof(Resources))]
        public int Timeout { get; set; } = 10;

        public override void Execute(int? optionID)
        {
            this.Browser.Navigate(this.URL, Timeout * 1000);
        }
    }
}
