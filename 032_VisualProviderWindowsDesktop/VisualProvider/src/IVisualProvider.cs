using VALVINOR.Enums;
using VALVINOR.XPath;

namespace VisualProvider;

/// <summary>
/// Lets the user pick an element on screen and turns it into a locator path.
/// </summary>
public interface IVisualProvider
{
    /// <summary>
    /// While set, input passes through to the applications instead of picking.
    /// </summary>
    bool IgnoreSelection { get; set; }

    /// <summary>
    /// The picked element, or null when picking was cancelled.
    /// </summary>
    Task<VisualElementData> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default);

    VisualElementData GetVisualElementData(IVisualElementXPath visualElement);

    XPathSettings ConvertElementDataToXPath(VisualElementData data);
}

public interface IVisualProviderXPath
{
    Task<IVisualElement> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<IVisualElement>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default);
}

public interface IVisualProviderCoordinates
{
    Task<IVisualElement> GetElementByCoordinatesAsync(int x, int y, CancellationToken cancellationToken = default);
}

/// <summary>
/// Tells what is highlighted while the user picks.
/// </summary>
public interface IVisualProviderHighlightEvents
{
    event EventHandler<IVisualElement> ElementHighlighted;

    event EventHandler HighlightStopped;
}
