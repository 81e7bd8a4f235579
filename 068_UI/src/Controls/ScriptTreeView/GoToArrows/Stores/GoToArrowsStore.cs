using System;
using System.Collections.Generic;
using System.Linq;
using UI.Controls.ScriptTreeView.GoToArrows.Enums;
using UI.Controls.ScriptTreeView.GoToArrows.Models;
using UI.ViewModels.GoTo;

namespace UI.Controls.ScriptTreeView.GoToArrows.Stores;

/// <summary>
/// One arrow model per GoTo dependency, with its source and target tree items looked up in the tree
/// items store and kept current as items come and go.
/// </summary>
public sealed class GoToArrowsStore
{
    private readonly TreeItemsStore _treeItemsStore;
    private readonly Dictionary<GoToDependencyViewModel, GoToArrowModel> _arrows = new();

    public GoToArrowsStore(TreeItemsStore treeItemsStore)
    {
        _treeItemsStore = treeItemsStore;
    }

    public IEnumerable<GoToArrowModel> Arrows => _arrows.Values;

    internal event Action<GoToArrowModel, GoToArrowsStoreUpdateReason>? StoreUpdated;

    public void SetBindings() => _treeItemsStore.StoreUpdated += HandleTreeItemsStoreUpdated;

    public void RemoveBindings() => _treeItemsStore.StoreUpdated -= HandleTreeItemsStoreUpdated;

    public void AddOrUpdateGoToArrow(GoToDependencyViewModel goToDependency)
    {
        var isNew = !_arrows.TryGetValue(goToDependency, out var arrow);

        if (isNew)
        {
            arrow = new GoToArrowModel(goToDependency);
            _arrows.Add(goToDependency, arrow);
        }

        var hadTarget = arrow!.HasTarget;
        Resolve(arrow);

        // The presenter draws an arrow when it is added with a target, so an arrow whose target
        // appears later is reported as added then.
        StoreUpdated?.Invoke(arrow, isNew || (!hadTarget && arrow.HasTarget)
            ? GoToArrowsStoreUpdateReason.ArrowDataAdded
            : GoToArrowsStoreUpdateReason.ArrowDataSourceUpdated);
    }

    public void RemoveArrow(GoToDependencyViewModel goToDependency)
    {
        if (!_arrows.Remove(goToDependency, out var arrow))
        {
            return;
        }

        if (arrow.SourceTreeItem?.GoToArrowData == arrow)
        {
            arrow.SourceTreeItem.GoToArrowData = null;
        }

        StoreUpdated?.Invoke(arrow, GoToArrowsStoreUpdateReason.ArrowDataRemoved);
    }

    public void RemoveArrowTarget(GoToDependencyViewModel goToDependency)
    {
        if (!_arrows.TryGetValue(goToDependency, out var arrow))
        {
            return;
        }

        arrow.TargetTreeItem = null;
        arrow.TargetId = null;
        StoreUpdated?.Invoke(arrow, GoToArrowsStoreUpdateReason.ArrowDataTargetUpdated);
    }

    private void Resolve(GoToArrowModel arrow)
    {
        var dependency = arrow.GoToDependency;
        var previousSource = arrow.SourceTreeItem;

        arrow.SourceId = dependency.SourceParentId;
        arrow.TargetId = dependency.TargetParentId;
        arrow.SourceTreeItem = _treeItemsStore.Find(dependency.SourceParentId);
        arrow.TargetTreeItem = _treeItemsStore.Find(dependency.TargetParentId);

        // An item that no longer holds the GoTo step stops showing its arrow.
        if (previousSource is not null && previousSource != arrow.SourceTreeItem && previousSource.GoToArrowData == arrow)
        {
            previousSource.GoToArrowData = null;
        }

        if (arrow.SourceTreeItem is not null)
        {
            arrow.SourceTreeItem.GoToArrowData = arrow;
        }
    }

    private void HandleTreeItemsStoreUpdated(ScriptTreeViewItem treeItem, TreeItemsStoreUpdateReason reason)
    {
        foreach (var arrow in _arrows.Values.Where(a => a.SourceId == treeItem.Id || a.TargetId == treeItem.Id
                                                        || a.SourceTreeItem == treeItem || a.TargetTreeItem == treeItem).ToList())
        {
            var hadTarget = arrow.HasTarget;
            Resolve(arrow);

            var updateReason = reason switch
            {
                TreeItemsStoreUpdateReason.ItemRemoved when hadTarget && !arrow.HasTarget => GoToArrowsStoreUpdateReason.ArrowDataTargetUpdated,
                _ when !hadTarget && arrow.HasTarget => GoToArrowsStoreUpdateReason.ArrowDataAdded,
                _ => GoToArrowsStoreUpdateReason.TreeItemDragAndDropped
            };
            StoreUpdated?.Invoke(arrow, updateReason);
        }
    }
}
