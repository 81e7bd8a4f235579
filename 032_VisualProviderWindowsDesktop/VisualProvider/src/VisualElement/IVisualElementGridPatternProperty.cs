namespace VisualProvider.VisualElement;

/// <summary>
/// An element laid out as a grid (table, data grid).
/// </summary>
public interface IVisualElementGridPatternProperty : IVisualElementXPath
{
    /// <summary>
    /// The number of columns, or -1 when the element is not a grid.
    /// </summary>
    int GetColumnCount { get; }
}
