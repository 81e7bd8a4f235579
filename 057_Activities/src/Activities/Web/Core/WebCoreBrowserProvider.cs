using System.Drawing.Imaging;
using Activities.Web.Core.CoreBrowsers;
using Web.Core;
using Web.Core.Browsers.Chromium;
using Web.Core.Helpers;
using Web.Core.VisualProvider;
using VALVINOR.Enums;

namespace Activities.Web.Core;

public class WebCoreBrowserProvider : ChromiumBrowserProviderBase
{
    /// <summary>
    /// Подключается к браузеру, в котором в данный момент открыта активная вкладка
    /// </summary>
    protected override ChromiumBrowser AttachToBrowser() => ChromeCoreBrowser.AttachToActiveTab();
    /// <summary>
    /// Attaches through ChromeCoreBrowser but reports BrowserType.Chrome, so pipe lookup and
    /// screenshots follow the Chrome setting.
    /// </summary>
    protected override BrowserType BrowserType => BrowserType.Chrome;
}
