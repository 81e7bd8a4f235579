using System;
using System.Collections.Generic;
using UI.Controls.ScriptTreeView.GoToArrows.Enums;

namespace UI.Controls.ScriptTreeView.GoToArrows.Stores;

/// <summary>
/// The realized items of one script tree, flattened, so GoTo arrows can find their ends by step id.
/// </summary>
public sealed class TreeItemsStore
{
    private readonly ScriptTreeView _treeView;

    public TreeItemsStore(ScriptTreeView treeView)
    {
        _treeView = treeView;
    }

    public List<ScriptTreeViewItem> FlattenedTreeItems { get; } = new();

    internal event Action<ScriptTreeViewItem, TreeItemsStoreUpdateReason>? StoreUpdated;

    /// <summary>
    /// An item with the same id as a stored one takes its place (a container regenerated for the
    /// same step); otherwise it is added.
    /// </summary>
    public void AddOrReplace(ScriptTreeViewItem treeItem)
    {
        var index = FlattenedTreeItems.FindIndex(x => x == treeItem || (x.Id is not null && x.Id == treeItem.Id));

        if (index >= 0)
        {
            FlattenedTreeItems[index] = treeItem;
            StoreUpdated?.Invoke(treeItem, TreeItemsStoreUpdateReason.ItemReplaced);
            return;
        }

        FlattenedTreeItems.Add(treeItem);
        StoreUpdated?.Invoke(treeItem, TreeItemsStoreUpdateReason.ItemAdded);
    }

    /// <summary>
    /// Removes the item shown for the data item (its container's DataContext or the container
    /// itself) and the items inside it.
    /// </summary>
    public void Remove(object item)
    {
        var treeItem = FlattenedTreeItems.Find(x => x == item || x.DataContext == item);

        if (treeItem is null)
        {
            return;
        }

        foreach (var removed in FlattenedTreeItems.FindAll(x => x == treeItem || treeItem.IsAncestorOf(x)))
        {
            FlattenedTreeItems.Remove(removed);
            StoreUpdated?.Invoke(removed, TreeItemsStoreUpdateReason.ItemRemoved);
        }
    }

    public ScriptTreeViewItem? Find(string? id) => id is null ? null : FlattenedTreeItems.Find(x => x.Id == id);
}
