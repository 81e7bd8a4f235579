/*
 * Supplies the subset of flowchart items that lies in or near the scrolled viewport, so only those
 * need to be shown. GetVisibleDataObjects recomputes the viewport rectangle in canvas units on
 * every call. It then yields each displayed node with its connectors, and each arrow with its
 * connectors, whose bounds intersect that rectangle. Activate forwards later additions and
 * removals of items from the source list as DataObjectAdded and DataObjectRemoved events.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.Flowchart;

public sealed class ItemsToDisplayProvider : IDataObjectsProvider
{
    private const float ViewportMargins = 100; // Prevent nodes from being removed until they're completely off the screen
    private readonly FlowchartViewModel _flowchart;
    private readonly ISourceList<FlowchartItemViewModel> _itemsSource;
    private RectangleBounds _viewportBounds;

    internal ItemsToDisplayProvider(FlowchartViewModel flowchart, ISourceList<FlowchartItemViewModel> itemsSource)
    {
        _flowchart = flowchart;
        _itemsSource = itemsSource;
    }

    private float ViewportWidth => _flowchart.ScrollViewportWidth;

    private float ViewportHeight => _flowchart.ScrollViewportHeight;

    private float HorizontalOffset => _flowchart.ScrollHorizontalOffset;

    private float VerticalOffset => _flowchart.ScrollVerticalOffset;

    private float ZoomLevel => _flowchart.ScrollZoomLevel;
    
    private float ContentXOffset => _flowchart.ScrollContentXOffset;
    
    private float ContentYOffset => _flowchart.ScrollContentYOffset;

    public IEnumerable<object> GetAllDataObjects()
    {
        // Ignores the viewport; it filters only on each item's Display flag.
        return _itemsSource.Items.Where(x => x.Display);
    }

    public IEnumerable<object> GetVisibleDataObjects()
    {
        UpdateViewportBounds();
        
        foreach (var item in _itemsSource.Items)
        {
            foreach (var result in GetItemAndChildsToDisplay(item))
            {
                yield return result;
            }
        }
    }

    private void UpdateViewportBounds()
    {
        // While a node is dragging, the viewport is widened to twice the width and height so that
        // nearby nodes are already shown.
        var viewportScale = 1;
        if (_flowchart.IsAnyNodeDragging)
        {
            viewportScale = 2;
        }
        
        // Scroll values are in zoomed pixels, so they are divided by ZoomLevel to get canvas
        // units. Example: offset 300, margin 100, zoom 2 gives left = 100. Negative results are
        // clamped to 0.
        var left = (HorizontalOffset - ViewportMargins) / ZoomLevel;
        left = MathF.Max(left, 0);
        
        var top = (VerticalOffset - ViewportMargins) / ZoomLevel;
        top = MathF.Max(top, 0);
        
        // Example: viewport width 800 at scale 1 with margin 100 and zoom 2 gives width (800 +
        // 100) / 2 = 450 canvas units.
        var width = (ViewportWidth * viewportScale + ViewportMargins) / ZoomLevel;
        var height = (ViewportHeight * viewportScale + ViewportMargins) / ZoomLevel;

        _viewportBounds = new RectangleBounds(left, top, width, height);
    }

    private IEnumerable<object> GetItemAndChildsToDisplay(FlowchartItemViewModel item)
    {
        if (item is NodeViewModel node)
        {
            return GetNodeAndChildsToDisplay(node);
        }

        if (item is ArrowViewModel arrow)
        {
            return GetArrowAndChildsToDisplay(arrow);
        }

        return Enumerable.Empty<object>();
    }

    private IEnumerable<object> GetNodeAndChildsToDisplay(NodeViewModel node)
    {
        // A hidden node yields nothing, not even its connectors, even if they have their own
        // Display flag set.
        if (node.Display == false)
        {
            // Not Displayed so also not the child items
            yield break;
        }

        if (DisplayNode(node) == false)
        {
            yield break;
        }

        yield return node;

        foreach (var nodeConnector in node.NodeConnectors.Where(x => x.Display))
        {
            yield return nodeConnector;
        }
    }

    private IEnumerable<object> GetArrowAndChildsToDisplay(ArrowViewModel arrow)
    {
        // Intersection is checked before Display, and each connector is then checked on its own.
        // An arrow that is hidden but on screen can still yield its visible connectors.
        if (IsItemIntersectsWithViewportBounds(arrow) == false)
        {
            yield break;
        }
        
        if (arrow.Display)
        {
            yield return arrow;
        }

        if (arrow.StartArrowConnector.Display)
        {
            yield return arrow.StartArrowConnector;
        }

        if (arrow.EndArrowConnector.Display)
        {
            yield return arrow.EndArrowConnector;
        }
    }

    internal void Activate(IObservable<IChangeSet<FlowchartItemViewModel>> itemsObservable, CompositeDisposable d)
    {
        // SkipInitial leaves the items already present unreported; only later changes raise
        // events. Change reasons other than Add and Remove are not forwarded.
        itemsObservable
            .SkipInitial()
            .Subscribe(changes =>
            {
                foreach (var change in changes)
                {
                    var item = change.Item.Current;
                    switch (change.Reason)
                    {
                        case ListChangeReason.Add:
                            if (item.Display)
                            {
                                // Items with Display false at the moment they are added are not
                                // reported.
                                this.DataObjectAdded?.Invoke(item, item.HighDisplayPriorityOnAddition);
                            }
                            break;
                        case ListChangeReason.Remove:
                            this.DataObjectRemoved?.Invoke(item);
                            break;
                    }
                }
            })
            .DisposeWith(d);
    }

    private bool DisplayNode(NodeViewModel node)
    {
        // A dragged node stays shown even when it is dragged outside the viewport.
        if (node.IsDragging)
        {
            return true;
        }

        return IsItemIntersectsWithViewportBounds(node);
    }
    
    private bool IsItemIntersectsWithViewportBounds(FlowchartItemViewModel item)
    {
        // Content offsets are divided by ZoomLevel, so item bounds are in the same canvas units as
        // _viewportBounds.
        return _viewportBounds.IntersectsWith(
            item.GetBounds(ContentXOffset / ZoomLevel, ContentYOffset / ZoomLevel));
    }

    /// <summary>
    /// The bool argument passes the item's HighDisplayPriorityOnAddition flag.
    /// </summary>
    public event Action<object, bool>? DataObjectAdded;
    public event Action<object>? DataObjectRemoved;
}
