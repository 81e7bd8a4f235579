/*
 * Base for activities that work on a browser that is already open. It holds the required Browser
 * input and a RuntimerKind setting. Through IRemoteActivity it gives the engine either no remote
 * runtimer or a Citrix one, depending on that setting.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Extensions;
using VALVINOR.Enums;
using VALVINOR.Remote;
using Activities.Web.Properties;
using Web.Core;
using Web.Core.CitrixRuntimer;

namespace Activities.Web
{
    [LocalizablePath(nameof(Resources.ABrowserActivity_Path), typeof(Resources))]
    public abstract class ABrowserActivity : Activity, IRemoteActivity, ICitrixWebActivity
    {
        [LocalizableScreenName(nameof(Resources.ABrowserActivity_Browser_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ABrowserActivity_Browser_Description), typeof(Resources))]
        [IsRequired]
        public WebBrowser Browser { get; set; }


        #region RuntimerKind
        [LocalizableScreenName(nameof(global::Web.Core.Properties.Resources.RuntimerKind_ScreenName), typeof(global::Web.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Web.Core.Properties.Resources.RuntimerKind_Description), typeof(global::Web.Core.Properties.Resources))]
        public RuntimerKind RuntimerKind { get; set; }

        /// <summary>
        /// selectedOption is ignored, because the choice rests only on RuntimerKind.
        /// </summary>
        public IRemoteRuntimer GetRemoteRuntimer(int? selectedOption)
        {
            switch (this.RuntimerKind)
            {
                case RuntimerKind.Windows:
                    // Windows returns null, so no remote runtimer is supplied.
                    return null;
                case RuntimerKind.Citrix:
                    return this.GetCitrixRuntimer();
                default:
                    // Any other value throws, for example an enum value cast from an out-of-range
                    // int.
                    throw new InvalidOperationException($"The runtimer kind '{RuntimerKind}' is invalid.");
            }
        }
        #endregion
    }
}
