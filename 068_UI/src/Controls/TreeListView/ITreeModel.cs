namespace UI.Controls.TreeListView;

/// <summary>
/// Defines methods used by the tree list view to obtain the children of a node.
/// </summary>
public interface ITreeModel
{
    /// <summary>
    /// Gets the children of the node.
    /// </summary>
    /// <param name="parent">The node.</param>
    /// <returns>The node's children.</returns>
    System.Collections.IEnumerable GetChildren(object parent);

    /// <summary>
    /// Returns information as to whether the node has children.
    /// </summary>
    /// <param name="parent">The node.</param>
    /// <returns>True if the node has children; otherwise false.</returns>
    bool HasChildren(object parent);
}
