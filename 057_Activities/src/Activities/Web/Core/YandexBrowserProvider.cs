using System.Drawing.Imaging;
using Web.Core;
using Web.Core.Browsers.Chromium;
using Web.Core.Helpers;
using Web.Core.VisualProvider;
using VALVINOR.Enums;
namespace Activities.Web.Core;

/// <summary>
/// Uses Yandex for both attaching and the browser type used for pipe lookup and screenshots.
/// </summary>
public class YandexBrowserProvider : ChromiumBrowserProviderBase
{
    /// <summary>
    /// Подключается к браузеру, в котором в данный момент открыта активная вкладка
    /// </summary>
    protected override ChromiumBrowser AttachToBrowser() => YandexBrowser.AttachToActiveTab();
    protected override BrowserType BrowserType => BrowserType.Yandex;
}
