using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reactive.Disposables;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.Connectors.ArrowConnector;

/// <summary>
/// Keeps an arrow end on its node: attached, it sits where the arrow path meets the node; dragged,
/// it follows the mouse and attaches to the top node under it.
/// </summary>
internal sealed class ArrowConnectorRepositionService
{
    private readonly ArrowConnectorViewModel _connector;

    internal ArrowConnectorRepositionService(ArrowConnectorViewModel connector) => _connector = connector;

    internal Vector2 CenterPosOnCanvas { get; private set; }

    internal NodeViewModel? AttachedNode { get; private set; }

    internal void Activate(CompositeDisposable d)
    {
        _connector.Arrow.PathRecalculated += HandleArrowPathRecalculated;
        Disposable.Create(() => _connector.Arrow.PathRecalculated -= HandleArrowPathRecalculated).DisposeWith(d);
    }

    internal void Deactivate() => _connector.Arrow.PathRecalculated -= HandleArrowPathRecalculated;

    internal void Attach(NodeViewModel node)
    {
        if (AttachedNode != node)
        {
            AttachedNode?.Detach(_connector);
            AttachedNode = node;
            node.Attach(_connector);
        }

        // The path is not known yet, so the node's center stands in until it is rebuilt.
        CenterPosOnCanvas = node.GetBounds().CenterPoint;
        _connector.UpdateAttachedNode();
        _connector.UpdatePosition();
    }

    internal void Detach()
    {
        if (AttachedNode is null)
            return;

        AttachedNode.Detach(_connector);
        AttachedNode = null;
        _connector.UpdateAttachedNode();
    }

    internal void MoveOnDrag(Vector2 mousePos)
    {
        var nodeUnderMouse = _connector.Flowchart.Items
            .OfType<NodeViewModel>()
            .Where(n => n.Step is not null && n.Display && n is not ContainerNodeViewModel { IsRoot: true } && n.BoundsContains(mousePos))
            .OrderBy(n => n.ZIndex)
            .LastOrDefault();

        if (nodeUnderMouse is not null)
        {
            if (nodeUnderMouse != AttachedNode)
                Attach(nodeUnderMouse);
            return;
        }

        Detach();
        CenterPosOnCanvas = mousePos;
        _connector.UpdatePosition();
    }

    private void HandleArrowPathRecalculated(object? sender, IEnumerable<Vector2> path)
    {
        if (AttachedNode is null || !path.Any())
            return;

        CenterPosOnCanvas = _connector.IsStart ? path.First() : path.Last();
        _connector.UpdatePosition();
    }
}
