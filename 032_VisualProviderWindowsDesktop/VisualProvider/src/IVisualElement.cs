using System.Drawing;

namespace VisualProvider;

public interface IVisualElement
{
    /// <summary>
    /// The parent, its parent and so on up to the root; the element itself is not included.
    /// </summary>
    IEnumerable<IVisualElement> EnumerateParents();
}

public interface IVisualElementXPath : IVisualElement
{
    /// <summary>
    /// The locator path that finds this element again.
    /// </summary>
    string GetXPath();
}

public interface IVisualElementBounds
{
    /// <summary>
    /// Where the element is on screen, in screen pixels.
    /// </summary>
    Rectangle GetRectangle();
}

/// <summary>
/// Bounds given in the element's own DPI scale.
/// </summary>
public interface IDpiAwareVisualElementBounds : IVisualElementBounds
{
}
