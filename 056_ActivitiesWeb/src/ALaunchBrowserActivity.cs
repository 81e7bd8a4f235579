/*
 * Abstract base for launch activities with a three-entry option list. Options(n) ties each
 * property to entry n of that list: URL and LaunchArgs belong to entry 0, TabHeader to entry 1,
 * and TabUrl and ExactMatch to entry 2. Timeout has no Options attribute, so it is not bound to
 * any single entry. The incognito flag and the Browser output are inherited from
 * ASimpleLaunchBrowserActivity. The order of names in the option list and the option descriptions
 * attributes must stay aligned with these indexes.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Core.Extensions;
using Web.Core;
using Activities.Web.Properties;
using System.Xml.Serialization;
using Web.Core.CitrixRuntimer;
using VALVINOR.Remote;

namespace Activities.Web
{
    [LocalizablePath(nameof(Resources.WebBrowserActivity_Path), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.ALaunchBrowserActivity_Option0), nameof(Resources.ALaunchBrowserActivity_Option1), nameof(Resources.ALaunchBrowserActivity_Option2))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.ALaunchBrowserActivity_Option0_Description), nameof(Resources.ALaunchBrowserActivity_Option1_Description), nameof(Resources.ALaunchBrowserActivity_Option2_Description))]
    public abstract class ALaunchBrowserActivity : ASimpleLaunchBrowserActivity
    {
        /// <summary>
        /// Bound to entry 0 together with LaunchArgs. Its screen name and description are also
        /// reused by ALaunchBrowserUrlActivity.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_URL_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_URL_Description), typeof(Resources))]
        [Options(0)]
        public string URL { get; set; }

        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_LaunchArgs_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_LaunchArgs_Description), typeof(Resources))]
        [Options(0)]
        public string LaunchArgs { get; set; }

        /// <summary>
        /// The only property bound to entry 1.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_TabHeader_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_TabHeader_Description), typeof(Resources))]
        [Options(1)]
        public string TabHeader { get; set; }

        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_TabUrl_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_TabUrl_Description), typeof(Resources))]
        [Options(2)]
        public string TabUrl { get; set; }

        /// <summary>
        /// Bound to entry 2 like TabUrl, so it is only relevant together with that URL.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_ExactMatch_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_ExactMatch_Description), typeof(Resources))]
        [Options(2)]
        public bool ExactMatch { get; set; }

        /// <summary>
        /// Defaults to 10 and carries no Options attribute, unlike the option-bound properties
        /// above.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_Timeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_Timeout_Description), typeof(Resources))]
        public int Timeout { get; set; } = 10;
    }
}
