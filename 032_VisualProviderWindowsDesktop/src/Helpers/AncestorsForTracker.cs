namespace Activities.Desktop.Core.Helpers;

/// <summary>
/// The hovered element and its ancestors (element first, root last), walked with the mouse wheel.
/// The list is built on the first move and dropped by <see cref="Reset"/>.
/// </summary>
public sealed class AncestorsForTracker<T> where T : class
{
    private readonly Func<List<T>> _getAncestors;
    private List<T> _ancestors;
    private int _index;

    public AncestorsForTracker(Func<List<T>> getAncestors) => _getAncestors = getAncestors;

    /// <summary>
    /// The element the wheel chose, or null before any move.
    /// </summary>
    public T SelectedElement => _ancestors is { Count: > 0 } ? _ancestors[_index] : null;

    /// <summary>
    /// A positive wheel delta goes one step toward the root, a negative one back toward the element.
    /// </summary>
    public void Move(int delta)
    {
        _ancestors ??= _getAncestors();
        if (_ancestors.Count == 0) return;
        _index = Math.Clamp(_index + Math.Sign(delta), 0, _ancestors.Count - 1);
    }

    public void Reset()
    {
        _ancestors = null;
        _index = 0;
    }
}
