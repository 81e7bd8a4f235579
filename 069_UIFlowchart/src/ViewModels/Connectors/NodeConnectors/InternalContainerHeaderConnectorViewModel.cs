/*
 * Node connector always attached to its parent's header. It stays hidden on Show while the parent
 * already has an outgoing arrow from a connector of this same type.
 */
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.ViewModels.Connectors.NodeConnectors;

public sealed class InternalContainerHeaderConnectorViewModel : NodeConnectorViewModel
{
    internal InternalContainerHeaderConnectorViewModel(
        NodeViewModel parentNode,
        FlowchartViewModel flowchart,
        NodeSide side,
        int positionIndex = 0)
        : base(parentNode, flowchart, side, positionIndex, true)
    {
    }

    internal override void Hide() => IsVisible = false;

    internal override void Show()
    {
        // Showing is skipped, so a second outgoing arrow from this kind of connector cannot start
        // from it.
        if (IsParentNodeHasOutputConnectionFromSameSourceType)
        {
            return;
        }

        IsVisible = true;
    }
}
