/*
 * Abstract base for launch activities that take only a URL and a Timeout. Both sit on top of the
 * inherited incognito flag and Browser output. It borrows ALaunchBrowserActivity's resource
 * strings but declares no option list, so neither property carries an Options attribute.
 */
using VALVINOR.Core.Attributes;

namespace Activities.Web
{
    public abstract class ALaunchBrowserUrlActivity : ASimpleLaunchBrowserActivity
    {
        [LocalizableScreenName(nameof(Activities.Web.Properties.Resources.ALaunchBrowserActivity_URL_ScreenName), typeof(Activities.Web.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Web.Properties.Resources.ALaunchBrowserActivity_URL_Description), typeof(Activities.Web.Properties.Resources))]
        public string URL { get; set; }

        /// <summary>
        /// Defaults to 10, the same default as ALaunchBrowserActivity.Timeout.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Web.Properties.Resources.ALaunchBrowserActivity_Timeout_ScreenName), typeof(Activities.Web.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Web.Properties.Resources.ALaunchBrowserActivity_Timeout_Description), typeof(Activities.Web.Properties.Resources))]
        public int Timeout { get; set; } = 10;
    }
}
