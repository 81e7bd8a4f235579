/*
 * A fixed-children container for a switch step whose child nodes are laid out by a
 * HorizontalLeftNodesRepositionService, set through the base's reposition-service hook.
 */
using VALVINOR.Logic;


using UI.Flowchart.Services.StepNodes.Container.NodesReposition;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.Switch;

public sealed class SwitchNodeViewModel : FixedChildsContainerNodeViewModel
{
    public SwitchNodeViewModel(
        ContainerNodeViewModel parentContainerNode,
        ExecutableStep step,
        FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }

    private protected override void InitRepositionService()
        => _repositionService = new HorizontalLeftNodesRepositionService(this);
}
