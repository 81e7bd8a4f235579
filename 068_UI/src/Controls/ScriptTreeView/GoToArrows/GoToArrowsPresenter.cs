/*
 * A canvas that draws go-to arrows and keeps one GoToArrow per model in a map. The store reports
 * models that were added or removed, and the reposition service reports models that moved.
 * Additions and moves both go to DrawArrow, which creates an arrow the first time a model appears,
 * places its ends, orders its layers and shows it. Each setter first unhooks the previous source,
 * and RemoveBindings detaches both sources.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UI.Controls.ScriptTreeView.GoToArrows.Enums;
using UI.Controls.ScriptTreeView.GoToArrows.Models;
using UI.Controls.ScriptTreeView.GoToArrows.Services;
using UI.Controls.ScriptTreeView.GoToArrows.Stores;
using Canvas = System.Windows.Controls.Canvas;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace UI.Controls.ScriptTreeView.GoToArrows;

public sealed class GoToArrowsPresenter : Canvas
{
    private GoToArrowsStore? _goToArrowsStore;
    private GoToArrowsRepositionService? _goToArrowsRepositionService;
    /// <summary>
    /// Entries leave the map only through RemoveArrow or Clear.
    /// </summary>
    private readonly Dictionary<GoToArrowModel, GoToArrow> _drawnArrowsMap;

    public GoToArrowsPresenter()
    {
        _drawnArrowsMap = new Dictionary<GoToArrowModel, GoToArrow>();
    }

    static GoToArrowsPresenter()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(GoToArrowsPresenter),
            new FrameworkPropertyMetadata(typeof(GoToArrowsPresenter)));
    }

    /// <summary>
    /// Raised before base arranges the children, so canvas positions set by a handler take effect
    /// in the same pass.
    /// </summary>
    internal event Action? Arranging;

    protected override Size ArrangeOverride(Size arrangeSize)
    {
        Arranging?.Invoke();

        return base.ArrangeOverride(arrangeSize);
    }

    internal void SetGoToArrowsStore(GoToArrowsStore goToArrowsStore)
    {
        if (_goToArrowsStore is not null)
        {
            _goToArrowsStore.StoreUpdated -= HandleArrowsStoreUpdated;
        }

        _goToArrowsStore = goToArrowsStore;
        _goToArrowsStore.StoreUpdated += HandleArrowsStoreUpdated;
    }

    internal void SetGoToArrowsRepositionService(GoToArrowsRepositionService goToArrowsRepositionService)
    {
        if (_goToArrowsRepositionService is not null)
        {
            _goToArrowsRepositionService.ArrowPosUpdated -= HandleArrowPosUpdated;
        }

        _goToArrowsRepositionService = goToArrowsRepositionService;
        _goToArrowsRepositionService.ArrowPosUpdated += HandleArrowPosUpdated;
    }

    private void HandleArrowsStoreUpdated(GoToArrowModel correspondingArrowData,
        GoToArrowsStoreUpdateReason updateReason)
    {
        // Models without a target are ignored for both adding and removing; other update reasons
        // do nothing.
        if (correspondingArrowData is null || !correspondingArrowData.HasTarget)
        {
            return;
        }

        switch (updateReason)
        {
            case GoToArrowsStoreUpdateReason.ArrowDataAdded:
                DrawArrow(correspondingArrowData);
                break;
            case GoToArrowsStoreUpdateReason.ArrowDataRemoved:
                RemoveArrow(correspondingArrowData);
                break;
            default:
                break;
        }
    }

    private void HandleArrowPosUpdated(GoToArrowModel arrowData) => DrawArrow(arrowData);

    private void DrawArrow(GoToArrowModel arrowData)
    {
        if (!_drawnArrowsMap.TryGetValue(arrowData, out var goToArrow))
        {
            goToArrow = new GoToArrow(arrowData);

            goToArrow.AddToCanvas(this);

            _drawnArrowsMap.Add(arrowData, goToArrow);
        }

        // A missing target or a self-target hides every element but keeps the map entry; a later
        // draw shows the elements again through the align methods and the Arrow visibility set
        // below.
        if (!arrowData.HasTarget || arrowData.SourceTreeItem == arrowData.TargetTreeItem)
        {
            goToArrow.UIElements.ForEach(x => x.Visibility = Visibility.Hidden);
            return;
        }

        goToArrow.SetStartPos(arrowData.X1, arrowData.Y1, arrowData.SourceMiddleY,
            arrowData.SourceTreeItemIsContainer);
        goToArrow.SetEndPos(arrowData.X2, arrowData.Y2);

        // Stacking from the bottom: the button border, the line, the dot, then both number boxes.
        SetZIndex(goToArrow.SelectTargetButtonBorder!, 0);
        SetZIndex(goToArrow.Arrow!, 1);
        SetZIndex(goToArrow.StartEllipse!, 2);
        SetZIndex(goToArrow.StartNumberBox!, 3);
        SetZIndex(goToArrow.EndNumberBox!, 3);

        goToArrow.Update();

        if (goToArrow.Arrow is not null)
        {
            goToArrow.Arrow.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Leaving the canvas also disposes the arrow's bindings; unknown models are ignored.
    /// </summary>
    private void RemoveArrow(GoToArrowModel arrowData)
    {
        if (!_drawnArrowsMap.TryGetValue(arrowData, out var goToArrow))
        {
            return;
        }

        goToArrow.RemoveFromCanvas(this);
        _drawnArrowsMap.Remove(arrowData);
    }

    internal void Clear()
    {
        foreach (var arrowData in _drawnArrowsMap.Keys)
        {
            if (_drawnArrowsMap.TryGetValue(arrowData, out var goToArrow))
            {
                goToArrow.RemoveFromCanvas(this);
            }
        }

        _drawnArrowsMap.Clear();
    }

    /// <summary>
    /// Only detaches events; drawn arrows stay on the canvas until Clear is called.
    /// </summary>
    public void RemoveBindings()
    {
        if (_goToArrowsStore is not null)
        {
            _goToArrowsStore.StoreUpdated -= HandleArrowsStoreUpdated;
        }

        if (_goToArrowsRepositionService is not null)
        {
            _goToArrowsRepositionService.ArrowPosUpdated -= HandleArrowPosUpdated;
        }
    }
}
