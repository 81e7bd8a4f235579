using VALVINOR.XPath;
using VisualProvider.VisualElement;

namespace VisualProvider.WindowsDesktop.ElementParser;

/// <summary>
/// Locator-path node names of the containers a structure pick stops at (UI Automation grids).
/// </summary>
public enum StructElements
{
    DataGrid,
    Table
}

/// <summary>
/// Turns a picked container into the locator paths of its structure.
/// </summary>
public interface IStructElementParser
{
    IEnumerable<XPathSettings> Parse(IVisualElementGridPatternProperty element, Action<XPathSettings> postProcessXPath);
}

public static class StructElementsExtensions
{
    public static IStructElementParser GetClassForEnumValue(this StructElements element) => element switch
    {
        StructElements.DataGrid or StructElements.Table => new GridElementParser(),
        _ => throw new ArgumentOutOfRangeException(nameof(element), element, null)
    };
}

/// <summary>
/// A grid is located as a whole: its own path, post-processed like any picked path.
/// </summary>
public sealed class GridElementParser : IStructElementParser
{
    public IEnumerable<XPathSettings> Parse(IVisualElementGridPatternProperty element, Action<XPathSettings> postProcessXPath)
    {
        var xpathSettings = XPathSettings.TryParse(element.GetXPath(), out var errors) ?? throw new InvalidOperationException(errors);
        postProcessXPath(xpathSettings);
        return [xpathSettings];
    }
}
