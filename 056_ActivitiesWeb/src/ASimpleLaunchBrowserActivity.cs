/*
 * Root base for browser-launching activities. It holds an incognito flag bound to option 0 and the
 * WebBrowser produced by the launch. Browser is marked as an output and as closable after work,
 * and the class carries HaveObjectsToClose.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Web.Core;
using Activities.Web.Properties;
using System.Xml.Serialization;

namespace Activities.Web
{
    [LocalizablePath(nameof(Resources.WebBrowserActivity_Path), typeof(Resources))]
    [HaveObjectsToClose()]
    public abstract class ASimpleLaunchBrowserActivity : Activity
    {
        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_IncognitoMode_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_IncognitoMode_Description), typeof(Resources))]
        [Options(0)]
        public bool IncognitoMode { get; set; }

        /// <summary>
        /// Marked as an output and closable after work, so the launched browser is the object the
        /// class attribute refers to.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ALaunchBrowserActivity_Browser_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ALaunchBrowserActivity_Browser_Description), typeof(Resources))]
        [IsClosableAfterWork]
        [IsRequired]
        [IsOut(true, false)]
        public WebBrowser Browser { get; set; }
    }
}
