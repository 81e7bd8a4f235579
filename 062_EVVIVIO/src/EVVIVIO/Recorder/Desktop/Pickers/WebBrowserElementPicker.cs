/*
 * Lets a user pick, highlight and count elements in a web browser through a composite web
 * provider, with XPath as the selector format. Highlighting queries matches by XPath, marks each
 * one, then waits out the highlight duration while a screenshot of the matched elements is fetched
 * in parallel if feature flags allow it. Picking forwards the caller's ignore-selection signal to
 * the provider while the interactive selection runs, then converts the chosen element into XPath
 * settings and names it after the element.
 */
using VALVINOR.Enums;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Web.Core;
using Web.Core.VisualProvider;
using static EVVIVIO.Recorder.Picker.HighlightResult;
using EVVIVIO.Recorder.Picker;
using VisualProvider;
using VALVINOR.XPath;

namespace EVVIVIO.Recorder.Desktop.Pickers;


public sealed class WebBrowserElementPicker : IElementPicker
{
    private readonly CompositeWebProvider _provider;

    public WebBrowserElementPicker(CompositeWebProvider provider)
    {
        ArgumentNullException.ThrowIfNull(provider);
        _provider = provider;
    }


    public async Task<HighlightResult> HighlightElementsAsync(string xpath, TimeSpan duration, CancellationToken cancellationToken = default)
    {
        var elements = await _provider.GetElementsByXPathAsync(xpath, cancellationToken).ConfigureAwait(false);

        if (elements.Count == 0)
        {
            return new HighlightResult { ElementCount = 0 };
        }

        // The provider takes whole milliseconds, so fractions are dropped: 1500.7 ms becomes 1500.
        int durationMs = (int)duration.TotalMilliseconds;
        foreach (var element in elements)
        {
            element.Highlight(durationMs);
        }

        // Both tasks start together so the screenshot is taken while the highlights are still
        // shown; WhenAll waits for the slower one and throws if the delay is cancelled.
        var delayTask = Task.Delay(duration, cancellationToken);
        var screenshotTask = GetScreenshotByXPathAsync(xpath, cancellationToken);
        var tasks = new Task[]
        {
            delayTask,
            screenshotTask
        };

        await Task.WhenAll(tasks).ConfigureAwait(false);        

        // The screenshot task has already finished here, so awaiting it only unwraps its value,
        // which is null when screenshots are turned off.
        return new HighlightResult
        {
            ElementCount = elements.Count,
            ScreenshotBase64 = await screenshotTask.ConfigureAwait(false)
        };
    }

    public async Task<ElementInformation> PickElementAsync(ElementPickOptions options, CancellationToken cancellationToken = default)
    {
        // Disposing the subscription at method exit, even on failure, stops later ignore-selection
        // values from reaching the provider.
        using var _ = options.IgnoreSelection.Subscribe(ignoreSelection => _provider.IgnoreSelection = ignoreSelection);
        var elementSelectorOptions = options.RootElementOnly ? ElementSelectorOptions.RootElementOnly : ElementSelectorOptions.None;
        var data = await _provider.SelectElementAsync(elementSelectorOptions, cancellationToken).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();

        var xpathSettions = _provider.ConvertElementDataToXPath(data);
        if (xpathSettions == null)
        {
            throw new InvalidOperationException();
        }

        // The name comes straight from the selected element's data, not from the XPath nodes.
        return new ElementInformation(data.Name, xpathSettions);
    }

    public async Task<int> CountMatchingElementsAsync(string xpath, CancellationToken cancellationToken = default)
    {
        var elements = await _provider.GetElementsByXPathAsync(xpath, cancellationToken).ConfigureAwait(false);
        return elements.Count;
    }

    private Task<string?> GetScreenshotByXPathAsync(string xpath, CancellationToken cancellationToken)
    {
        // Element screenshots are taken only when the element-screenshot flag is on and the
        // fast-screenshot flag is off; otherwise an already completed null task lets WhenAll
        // finish on the delay alone.
        if (RpaFeatureManager.Default.IsEnabled(Features.UseElementScreenshot) && !RpaFeatureManager.Default.IsEnabled(Features.UseFastScreenshot))
        {
            return _provider.GetScreenshotByXPathAsync(xpath, cancellationToken);
        }

        return Task.FromResult<string?>(null);
    }
}
