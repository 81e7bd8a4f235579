/*
 * Lets a user pick, highlight and count UI elements through a Citrix visual provider, with XPath
 * as the common selector format. Highlighting and counting both query the provider by XPath;
 * highlighting then marks each match and holds the call open for the highlight duration. Picking
 * runs the provider's interactive selection, converts the chosen element into XPath settings and
 * derives a display name from the last enabled node. The injected provider is the only state, and
 * no call order is required.
 */
using VALVINOR.Enums;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VisualProvider;
using VisualProvider.Remote;
using EVVIVIO.Recorder.Picker;
using CitrixVisualProvider;
using VisualProvider.WindowsDesktop;

namespace EVVIVIO.Recorder.Desktop.Pickers;


public sealed class CitrixElementPicker<TProvider> : IElementPicker
    where TProvider : IVisualProvider
{
    private readonly CitrixVisualProvider<TProvider> _provider;

    public CitrixElementPicker(CitrixVisualProvider<TProvider> provider)
    {
        ArgumentNullException.ThrowIfNull(provider);
        _provider = provider;
    }


    public async Task<HighlightResult> HighlightElementsAsync(string xpath, TimeSpan duration, CancellationToken cancellationToken = default)
    {
        var elements = await _provider.GetElementsByXPathAsync(xpath, cancellationToken).ConfigureAwait(false);
        // With no matches the method returns at once, without waiting for the duration.
        if (elements.Count == 0)
        {
            return new HighlightResult { ElementCount = 0 };
        }

        foreach (var element in elements)
        {
            element.Highlight(duration);
        }

        // The call only completes once the highlight time has passed; a cancelled token ends the
        // wait early with a cancellation exception, and no screenshot is captured on this path.
        await Task.Delay(duration, cancellationToken).ConfigureAwait(false);
        return new HighlightResult
        {
            ElementCount = elements.Count,
            ScreenshotBase64 = null
        };
    }


    public async Task<ElementInformation> PickElementAsync(ElementPickOptions options, CancellationToken cancellationToken = default)
    {
        var elementSelectorOptions = options.RootElementOnly ? ElementSelectorOptions.RootElementOnly : ElementSelectorOptions.None;
        var data = await _provider.SelectElementAsync(elementSelectorOptions, cancellationToken).ConfigureAwait(false);
        // Checked again after selection returns, so a pick cancelled during selection throws
        // rather than yielding an element.
        cancellationToken.ThrowIfCancellationRequested();

        // A null selection leaves the settings null, which ends in the InvalidOperationException
        // below.
        var xpathSettions = data != null ? _provider.ConvertElementDataToXPath(data) : null;

        if (xpathSettions == null)
        {
            throw new InvalidOperationException();
        }

        return new ElementInformation(GetElementName(xpathSettions), xpathSettions);
    }

    private static string GetElementName(VALVINOR.XPath.XPathSettings xPathSettings)
    {
        // Last throws if no node is enabled.
        var lastNode = xPathSettings.Nodes.Last(node => node.IsEnabled);
        string? name = null;
        string? fallbackAutomationId = null;
        foreach (var attribute in lastNode.Attributes)
        {
            // A Name attribute wins and ends the scan, while the first AutomationId seen is kept
            // as a fallback; for example, AutomationId "btnOk" alone yields "btnOk", adding Name
            // "OK" yields "OK", and neither yields the node's own name.
            if (name == null && attribute.Name == nameof(CitrixVisualElementData.Name))
            {
                name = attribute.Value;
                break;
            }

            if (fallbackAutomationId == null && attribute.Name == nameof(CitrixVisualElementData.AutomationId))
            {
                fallbackAutomationId = attribute.Value;
            }

        }

        return name ?? fallbackAutomationId ?? lastNode.Name;
    }

    public async Task<int> CountMatchingElementsAsync(string xpath, CancellationToken cancellationToken = default)
    {
        var elements = await _provider.GetElementsByXPathAsync(xpath, cancellationToken).ConfigureAwait(false);
        return elements.Count;
    }
}
