/*
 * Models a connector fixed to a side of its parent node, with its center computed by a reposition
 * service created for that side. While active, it follows the parent's bounds and ZIndex. It also
 * tracks whether the parent already has an outgoing arrow whose source connector has exactly this
 * runtime type. Its begin-connection command hands this connector to the parent's ArrowsGenerator,
 * which creates and drags a new arrow.
 */
using DynamicData;
using DynamicData.Binding;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Services.Connectors.NodeConnector.Reposition;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.ViewModels.Connectors.NodeConnectors;

public class NodeConnectorViewModel : ConnectorViewModel
{
    private readonly NodeConnectorsRepositionService _repositionBehavior;

    internal NodeConnectorViewModel(
        NodeViewModel parentNode,
        FlowchartViewModel flowchart,
        NodeSide side,
        int positionIndex = 0,
        bool attachToHeader = false)
        : base(flowchart)
    {
        // The service must exist before AttachToHeader is set, because that property reads and
        // writes the service.
        _repositionBehavior = NodeConnectorsRepositionService.CreateNew(this, side);
        AttachToHeader = attachToHeader;
        PositionIndex = positionIndex;
        ParentNode = parentNode;

        // Connectors start hidden and appear only through Show.
        IsVisible = false;

        SetCommandBindings();

        this.WhenActivated(d =>
        {
            // A plain event subscription, removed by the Disposable below so a deactivated
            // connector stops reacting to its parent.
            ParentNode.BoundsChanged += HandleParentNodeBoundsChanged;
            // The position is recomputed on every activation, since the parent may have moved or
            // resized while inactive.
            UpdatePosition();

            this.WhenAnyValue(x => x.ParentNode.ZIndex).Select(_ => this)
                .Subscribe(x => x.UpdateZIndex())
                .DisposeWith(d);

            // Recomputed only when the number of output connections changes; the exact
            // runtime-type match means a subclass connector counts as a different type.
            ParentNode.OutputConnections
                .ToObservableChangeSet()
                .CountChanged()
                .ToCollection()
                .Select(x => x.Any(c => c.Arrow.SourceNodeConnector.GetType() == GetType()))
                .ToPropertyEx(this, x => x.IsParentNodeHasOutputConnectionFromSameSourceType)
                .DisposeWith(d);

            Disposable.Create(() =>
            {
                ParentNode.BoundsChanged -= HandleParentNodeBoundsChanged;
            }).DisposeWith(d);
        });
    }

    public override NodeSide Side => _repositionBehavior.NodeConnectorSide;

    [Reactive] public NodeViewModel ParentNode { get; private set; }

    [Reactive] public bool IsMouseDown { get; set; }

    public ReactiveCommand<Unit, Unit>? BeginConnectionCreationCommand { get; set; }

    public NodeConnectorOrientation Orientation => _repositionBehavior.NodeConnectorOrientation;
    internal override bool Display => ParentNode.Display;

    [MemberNotNull(nameof(BeginConnectionCreationCommand))]
    private void SetCommandBindings() => BeginConnectionCreationCommand = ReactiveCommand.CreateFromTask(CommandToBeginConnectionCreationAsync);

    [Reactive] internal int PositionIndex { get; set; }

    internal bool AttachToHeader { get => _repositionBehavior.AttachToHeader; set => _repositionBehavior.AttachToHeader = value; }

    [ObservableAsProperty] internal bool IsParentNodeHasOutputConnectionFromSameSourceType { get; }

    internal float ParentNodeWidth => ParentNode.Width;
    /// <summary>
    /// A header-attached connector is placed against the header height instead of the full node
    /// height.
    /// </summary>
    internal float ParentNodeHeight => AttachToHeader ? ParentNode.HeaderHeight : ParentNode.Height;

    internal override void Hide()
    {
        IsVisible = false;
    }

    internal override void Show()
    {
        IsVisible = true;
    }

    private void UpdatePosition()
    {
        RectangleBounds preBoundsCopy = GetBounds();

        CenterPosOnCanvas = _repositionBehavior.GetPosition();

        RectangleBounds postBoundsCopy = GetBounds();

        RaiseBoundsChanged(new BoundsChangedEventArgs(preBoundsCopy, postBoundsCopy));
    }

    private async Task CommandToBeginConnectionCreationAsync()
    {
        // With no ArrowsGenerator on the parent, the command finishes without creating anything.
        if (ParentNode.ArrowsGenerator is not null)
        {
            await ParentNode.ArrowsGenerator.CreateAndDragArrowAsync(this);
        }
    }

    private void UpdateZIndex() => ZIndex = ParentNode.ZIndex;

    private void HandleParentNodeBoundsChanged(object? sender, BoundsChangedEventArgs e)
    {
        // A size change always repositions. A move repositions only when no node is dragging,
        // because during a drag AddToPosition already shifts the center by the same offset.
        bool needToUpdatePosition = e.IsSizeChanged || (!_flowchart.IsAnyNodeDragging && e.IsPositionChanged);

        if (needToUpdatePosition)
        {
            UpdatePosition();
        }
    }
}
