using VALVINOR.Core.Attributes;

namespace Activities.Web
{
    /// <summary>
    /// Launch variant that takes only a URL and has no option list.
    /// </summary>
    public abstract class ALaunchBrowserUrlActivity : ASimpleLaunchBrowserActivity
    {
        [LocalizableScreenName(nameof(Properties.Resources.ALaunchBrowserActivity_URL_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Properties.Resources.ALaunchBrowserActivity_URL_Description), typeof(Properties.Resources))]
        public string URL { get; set; }

        /// <summary>
        /// In seconds, default 10.
        /// </summary>
        [LocalizableScreenName(nameof(Properties.Resources.ALaunchBrowserActivity_Timeout_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Properties.Resources.ALaunchBrowserActivity_Timeout_Description), typeof(Properties.Resources))]
        public int Timeout { get; set; } = 10;
    }
}
