using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Controls.ScriptTreeView.GoToArrows.Enums;
using UI.Controls.ScriptTreeView.GoToArrows.Models;
using UI.Controls.ScriptTreeView.GoToArrows.Stores;

namespace UI.Controls.ScriptTreeView.GoToArrows.Services;

/// <summary>
/// Computes where each GoTo arrow runs: a vertical line near the visible right edge of the tree,
/// from the middle of the GoTo step's row to the middle of its target's row. Arrows whose spans
/// overlap get separate columns (RouteIndex), the shorter ones nearer the edge.
/// </summary>
public sealed class GoToArrowsRepositionService
{
    private const double RightMargin = 20;
    private const double RouteSpacing = 12;

    private readonly ScriptTreeView _treeView;
    private readonly TreeItemsStore _treeItemsStore;
    private readonly GoToArrowsStore _goToArrowsStore;

    private ScrollDragZoomPanel? _scrollDragZoomPanel;
    private GoToArrowsPresenter? _goToArrowsPresenter;
    private Panel? _itemsHostPanel;

    public GoToArrowsRepositionService(ScriptTreeView treeView, TreeItemsStore treeItemsStore, GoToArrowsStore goToArrowsStore)
    {
        _treeView = treeView;
        _treeItemsStore = treeItemsStore;
        _goToArrowsStore = goToArrowsStore;
    }

    public event Action<GoToArrowModel>? ArrowPosUpdated;

    public void SetBindings() => _goToArrowsStore.StoreUpdated += HandleGoToArrowsStoreUpdated;

    public void RemoveBindings()
    {
        _goToArrowsStore.StoreUpdated -= HandleGoToArrowsStoreUpdated;

        if (_scrollDragZoomPanel is not null)
        {
            _scrollDragZoomPanel.ZoomLevelChanged -= RepositionAll;
            _scrollDragZoomPanel.ViewportWidthChanged -= RepositionAll;
            _scrollDragZoomPanel.ContentHeightChanged -= RepositionAll;
            _scrollDragZoomPanel = null;
        }

        if (_goToArrowsPresenter is not null)
        {
            _goToArrowsPresenter.Arranging -= RepositionAll;
            _goToArrowsPresenter = null;
        }

        if (_itemsHostPanel is not null)
        {
            _itemsHostPanel.SizeChanged -= HandleItemsHostPanelSizeChanged;
            _itemsHostPanel = null;
        }
    }

    public void SubscribeOnScrollDragZoomPanelUpdates(ScrollDragZoomPanel scrollDragZoomPanel)
    {
        if (_scrollDragZoomPanel is not null)
        {
            _scrollDragZoomPanel.ZoomLevelChanged -= RepositionAll;
            _scrollDragZoomPanel.ViewportWidthChanged -= RepositionAll;
            _scrollDragZoomPanel.ContentHeightChanged -= RepositionAll;
        }

        _scrollDragZoomPanel = scrollDragZoomPanel;
        _scrollDragZoomPanel.ZoomLevelChanged += RepositionAll;
        _scrollDragZoomPanel.ViewportWidthChanged += RepositionAll;
        _scrollDragZoomPanel.ContentHeightChanged += RepositionAll;
    }

    public void SubscribeOnGoToArrowsPresenterUpdates(GoToArrowsPresenter goToArrowsPresenter)
    {
        if (_goToArrowsPresenter is not null)
        {
            _goToArrowsPresenter.Arranging -= RepositionAll;
        }

        _goToArrowsPresenter = goToArrowsPresenter;
        _goToArrowsPresenter.Arranging += RepositionAll;
    }

    public void SubscribeOnItemsHostPanelUpdates(Panel itemsHostPanel)
    {
        if (_itemsHostPanel is not null)
        {
            _itemsHostPanel.SizeChanged -= HandleItemsHostPanelSizeChanged;
        }

        _itemsHostPanel = itemsHostPanel;
        _itemsHostPanel.SizeChanged += HandleItemsHostPanelSizeChanged;
    }

    private void HandleGoToArrowsStoreUpdated(GoToArrowModel arrow, GoToArrowsStoreUpdateReason reason)
    {
        if (reason != GoToArrowsStoreUpdateReason.ArrowDataRemoved)
        {
            RepositionAll();
        }
    }

    private void HandleItemsHostPanelSizeChanged(object sender, SizeChangedEventArgs e) => RepositionAll();

    /// <summary>
    /// Places every arrow; an arrow that lost its target is still reported so its view hides.
    /// </summary>
    private void RepositionAll()
    {
        var rightX = _treeView.GetScrollViewerRightSideX() - RightMargin;
        var placed = new List<GoToArrowModel>();

        foreach (var arrow in _goToArrowsStore.Arrows.Where(a => a.SourceTreeItem is not null))
        {
            var source = _treeView.GetTreeViewItemBoundingBox(arrow.SourceTreeItem);
            arrow.SourceMiddleY = source.Top + source.Height / 2;
            arrow.Y1 = arrow.SourceMiddleY;

            if (arrow.HasTarget)
            {
                var target = _treeView.GetTreeViewItemBoundingBox(arrow.TargetTreeItem);
                arrow.Y2 = target.Top + target.Height / 2;
                placed.Add(arrow);
            }
        }

        AssignRouteIndices(placed);

        foreach (var arrow in _goToArrowsStore.Arrows.Where(a => a.SourceTreeItem is not null).ToList())
        {
            arrow.X1 = arrow.X2 = rightX - arrow.RouteIndex * RouteSpacing;
            ArrowPosUpdated?.Invoke(arrow);
        }
    }

    /// <summary>
    /// Shortest spans first, each in the first column where it overlaps no span already there.
    /// </summary>
    internal static void AssignRouteIndices(IList<GoToArrowModel> arrows)
    {
        var columns = new List<List<(double Top, double Bottom)>>();

        foreach (var arrow in arrows.OrderBy(a => Math.Abs(a.Y2 - a.Y1)))
        {
            var span = (Top: Math.Min(arrow.Y1, arrow.Y2), Bottom: Math.Max(arrow.Y1, arrow.Y2));
            var index = columns.FindIndex(c => c.All(s => s.Bottom < span.Top || span.Bottom < s.Top));

            if (index < 0)
            {
                columns.Add(new List<(double Top, double Bottom)>());
                index = columns.Count - 1;
            }

            columns[index].Add(span);
            arrow.RouteIndex = index;
        }
    }
}
