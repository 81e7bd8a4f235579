/*
 * Binds the shared Chromium provider logic to Chrome by supplying the Chrome attach call and the
 * Chrome browser type.
 */
using System.Drawing.Imaging;
using Web.Core;
using Web.Core.Browsers.Chromium;
using Web.Core.Helpers;
using Web.Core.VisualProvider;
using VALVINOR.Enums;

namespace Activities.Web.Core;

public class ChromeBrowserProvider : ChromiumBrowserProviderBase
{
    protected override ChromiumBrowser AttachToBrowser() => ChromeBrowser.AttachToActiveTab();
    protected override BrowserType BrowserType => BrowserType.Chrome;
}
