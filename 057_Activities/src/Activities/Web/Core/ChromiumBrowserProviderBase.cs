/*
 * Implements element lookup, visual tree capture, interactive selection and element screenshots
 * over a browser handle that each subclass supplies through AttachToBrowser, which is called anew
 * for each lookup, tree capture and screenshot. Lookups and tree building run on the thread pool.
 * Selection reads events from a selector started for BrowserType until the first element focus,
 * then may add a screenshot. IgnoreSelection maps onto a static flag shared across the process.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using Web.Core;
using Web.Core.Browsers.Chromium;
using Web.Core.Helpers;
using Web.Core.VisualProvider;
using VisualProvider;
using VALVINOR.Enums;
using EVVIVIO.FeatureFlags;
using CodeContractor.FeatureManagement;

namespace Activities.Web.Core;

public abstract class ChromiumBrowserProviderBase : WebVisualProviderBase
{
    /// <summary>
    /// Pause of 1500 ms that SelectElementAsync takes when the screenshot failed.
    /// </summary>
    private static readonly TimeSpan _screenshotTimeout = TimeSpan.FromMilliseconds(1500);

    /// <summary>
    /// Backed by the static left-Ctrl flag, so setting it on one provider changes it for all
    /// providers, and JsonRpcElementSelector forwards it on its next poll.
    /// </summary>
    public override bool IgnoreSelection
    {
        get => ChromiumEventCatcher.LCtrlPressed;
        set => ChromiumEventCatcher.LCtrlPressed = value;
    }

    /// <summary>
    /// Подключается к браузеру, в котором в данный момент открыта активная вкладка
    /// </summary>
    protected abstract ChromiumBrowser AttachToBrowser();
    protected abstract BrowserType BrowserType { get; }

    public override Task<WebElement?> GetElementByXPathAsync(
        string xpath,
        CancellationToken cancellationToken = default)
    {
        // The token only stops a task that has not started yet, and it is also passed on to
        // FindElement.
        return Task.Run(() => AttachToBrowser().FindElement(xpath, ElementSearchBy.XPath, 0, () => { }, cancellationToken), cancellationToken);
    }

    public override Task<IReadOnlyCollection<WebElement>> GetElementsByXPathAsync(
        string xpath,
        CancellationToken cancellationToken = default)
    {
        return Task.Run<IReadOnlyCollection<WebElement>>(() => AttachToBrowser().FindElements(xpath, ElementSearchBy.XPath, 0, () => { }, cancellationToken), cancellationToken);
    }

    public override Task<IReadOnlyList<IVisualElement>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default)
    {
        return Task.Run<IReadOnlyList<IVisualElement>>(() =>
        {
            var browser = AttachToBrowser();
            var htmlElements = new List<HtmlParsedWebElement>();
            // The main document becomes the first root, then one root per frame HTML in the order
            // GetFramesHtml yields them.
            htmlElements.Add(HtmlParsedWebElement.FromHtml(browser.GetHTML(), browser));
            foreach (var htmlFrame in browser.GetFramesHtml())
            {
                htmlElements.Add(HtmlParsedWebElement.FromHtml(htmlFrame, browser));
            }
            return htmlElements;
        }, cancellationToken);
    }

    public override async Task<WebElementData?> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default)
    {
        using var selector = ChromiumEventCatcher.StartSelector(calledFromRecorder: false, BrowserType);

        WebElementData? result = null;
        string xpath = string.Empty;

        try
        {
            // Events other than ElementFocus are skipped, and the first focus ends the loop.
            await foreach (var e in selector.Events.ReadAllAsync(cancellationToken))
            {
                if(e.EventType == EventType.ElementFocus)
                {
                    result = new WebElementData(
                        xpath: e.AbsoluteXPathToElement,
                        outerHTML: e.FullHTML,
                        relXpath: e.XPathToElement,
                        id: e.ElementId,
                        @class: e.ElementClass,
                        name: e.ElementName);

                    xpath = e.AbsoluteXPathToElement;
                    break;
                }
            }

            selector.Stop();

            // A screenshot is tried only with the first flag on, the second flag off and a
            // non-empty absolute XPath.
            if(RpaFeatureManager.Default.IsEnabled(Features.SelectorSpIF_13_CaptureScreenshotWhenSelectingElementsInWebActivities)
                && result is not null
                && !string.IsNullOrEmpty(xpath)
                && !RpaFeatureManager.Default.IsEnabled(Features.Need0_47_RpaWebPerfomanceWhenSelectingItems))
            {
                var (screenShotBase64, timeoutFired) = GetScreenShotBase64(xpath, BrowserType);

                using var cts = new CancellationTokenSource();

                // On screenshot failure the element is returned without ScreenShotBase64, but only
                // after waiting _screenshotTimeout.
                if(timeoutFired)
                {
                    await Task.Delay(_screenshotTimeout, cts.Token);
                    cts.Token.ThrowIfCancellationRequested();
                    return result;
                }
                else
                {
                    result.ScreenShotBase64 = screenShotBase64;
                    cts.Cancel();
                }
            }
        }
        catch when (cancellationToken.IsCancellationRequested)
        {
        }
        finally
        {
            selector.Stop();
        }

        // Also reached after a cancellation of the caller's token is swallowed, so result may be
        // null; other exceptions propagate once the finally block has stopped the selector.
        return result;
    }

    public override Task<string> GetScreenshotByXPathAsync(string xpath, CancellationToken cancellationToken = default)
    {
        if(cancellationToken.IsCancellationRequested)
        {
            return Task.FromCanceled<string>(cancellationToken);
        }

        // The screenshot is taken synchronously on the caller's thread, so a failure throws from
        // this method instead of yielding a faulted task.
        return Task.FromResult(GetScreenShotBase64Unsafe(xpath, BrowserType));
    }

    /// <summary>
    /// Turns any exception into (null, true), so the flag marks any failure, not only a timeout.
    /// </summary>
    private (string? screenshootBase64, bool timeoutFired) GetScreenShotBase64(string xpath, BrowserType browserType)
    {
        try
        {
            return (GetScreenShotBase64Unsafe(xpath, browserType), false);
        }
        catch
        {
            return (null, true);
        }
    }

    private string GetScreenShotBase64Unsafe(string xpath, BrowserType browserType)
    {
        var jsFunction = ScreenshotHelper.GetJsFunction(xpath);
        return ScreenshotHelper.ChromiumGetElementScreenShotBase64(AttachToBrowser().ExecuteJSCode(jsFunction), browserType);
    }
}
