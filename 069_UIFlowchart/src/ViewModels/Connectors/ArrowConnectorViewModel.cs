/*
 * Models one end of an arrow, whose real position and attached node live in an
 * ArrowConnectorRepositionService. Attach, Detach and dragging are handed to that service.
 * UpdatePosition and UpdateAttachedNode then copy its values back, raising BoundsChanged or
 * AttachedNodeChanged only when the value differs. While active, the z-index is reset to one above
 * the arrow's whenever the attached node or its ZIndex changes, on this end or the opposite one.
 * The service is activated with the view and deactivated when the activation is disposed.
 */
using UI.Flowchart.Services.Connectors.ArrowConnector;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using System;
using System.Numerics;
using System.Reactive;
using System.Reactive.Disposables;

using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.ViewModels.Connectors;

public sealed class ArrowConnectorViewModel : ConnectorViewModel
{
    private readonly ArrowViewModel _arrow;
    private readonly bool _isStart;
    private readonly ArrowConnectorRepositionService _repositionService;

    public ArrowConnectorViewModel(
        ArrowViewModel arrow,
        bool isStart,
        FlowchartViewModel flowchart)
        : base(flowchart)
    {
        _arrow = arrow;
        _isStart = isStart;
        _repositionService = new ArrowConnectorRepositionService(this);
        // Both ends start at the source node connector's center; this needs _arrow to be assigned
        // first, since Arrow reads it.
        CenterPosOnCanvas = Arrow.SourceNodeConnector.CenterPosOnCanvas;

        DetachCommand = ReactiveCommand.Create(CommandToDetach);
        MoveOnDragCommand = ReactiveCommand.Create<Vector2>(CommandToMoveOnDrag);

        this.WhenActivated(d =>
        {
            _repositionService.Activate(d);

            this.WhenAnyValue(x => x.AttachedNode, x => x.AttachedNode.ZIndex, (_, _) => this)
                .Subscribe(x => x.UpdateZIndex())
                .DisposeWith(d);

            // Watching the opposite end as well means moving either attached node up or down
            // refreshes this end's z-index.
            OppositeConnector.WhenAnyValue(x => x.AttachedNode, x => x.AttachedNode.ZIndex, (_, _) => this)
                .Subscribe(x => x.UpdateZIndex())
                .DisposeWith(d);

            Disposable.Create(() =>
            {
                _repositionService.Deactivate();
            }).DisposeWith(d);
        });
    }

    public ReactiveCommand<Unit, Unit> DetachCommand { get; set; }

    public ReactiveCommand<Vector2, Unit> MoveOnDragCommand { get; set; }

    public bool IsAttached => AttachedNode is not null;

    [Reactive] public bool IsDragging { get; set; }

    public bool IsStart => _isStart;

    public ArrowViewModel Arrow => _arrow;

    /// <summary>
    /// Only the end connector is displayed; the start end has Display false.
    /// </summary>
    internal override bool Display => !IsStart;

    /// <summary>
    /// Represents last known attached node.
    /// </summary>
    [Reactive] internal NodeViewModel? AttachedNode { get; private set; }

    internal ArrowConnectorViewModel OppositeConnector => IsStart ? Arrow.EndArrowConnector : Arrow.StartArrowConnector;

    internal bool AttachedToHeader => IsStart && Arrow.SourceNodeConnector.AttachToHeader;

    internal event EventHandler<AttachedNodeChangedEventArgs>? AttachedNodeChanged;

    internal override void Hide() => IsVisible = false;

    internal override void Show() => IsVisible = true;

    internal void Attach(NodeViewModel node) => _repositionService.Attach(node);

    internal void Detach() => _repositionService.Detach();

    internal void UpdatePosition()
    {
        // Returning early when the center is unchanged keeps BoundsChanged from firing with
        // identical bounds.
        if (CenterPosOnCanvas == _repositionService.CenterPosOnCanvas)
        {
            return;
        }

        // GetBounds is derived from CenterPosOnCanvas, so bounds are captured before and after the
        // assignment.
        RectangleBounds preBoundsCopy = GetBounds();
        CenterPosOnCanvas = _repositionService.CenterPosOnCanvas;
        RectangleBounds postBoundsCopy = GetBounds();

        RaiseBoundsChanged(new BoundsChangedEventArgs(preBoundsCopy, postBoundsCopy));
    }

    internal void UpdateAttachedNode()
    {
        // Unchanged node means no event, so listeners only see real transitions, including to or
        // from null.
        if (AttachedNode == _repositionService.AttachedNode)
        {
            return;
        }

        var prevAttachedNode = AttachedNode;
        AttachedNode = _repositionService.AttachedNode;

        AttachedNodeChanged?.Invoke(this, new AttachedNodeChangedEventArgs(prevAttachedNode, AttachedNode));
    }

    private void CommandToDetach() => Detach();

    private void CommandToMoveOnDrag(Vector2 mousePos) => _repositionService.MoveOnDrag(mousePos);

    /// <summary>
    /// For an arrow at ZIndex 5, this connector gets 6.
    /// </summary>
    private void UpdateZIndex() => ZIndex = Arrow.ZIndex + 1;
}
