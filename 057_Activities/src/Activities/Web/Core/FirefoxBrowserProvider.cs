/*
 * Binds the shared Chromium provider logic to Firefox: attaching goes through FirefoxBrowser, and
 * selection and screenshots use the Firefox browser type.
 */
using System.Drawing.Imaging;
using Web.Core;
using Web.Core.Browsers.Chromium;
using Web.Core.Helpers;
using Web.Core.VisualProvider;
using VALVINOR.Enums;
namespace Activities.Web.Core;

public class FirefoxBrowserProvider : ChromiumBrowserProviderBase
{
    protected override ChromiumBrowser AttachToBrowser() => FirefoxBrowser.AttachToActiveTab();

    protected override BrowserType BrowserType => BrowserType.Firefox;
}
