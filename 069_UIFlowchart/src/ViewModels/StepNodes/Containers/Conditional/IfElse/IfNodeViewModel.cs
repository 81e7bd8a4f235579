/*
 * A fixed-children container for an if step whose children are laid out by a
 * HorizontalLeftNodesRepositionService. This is the only behavior it changes from its base.
 */
using VALVINOR.Logic;


using UI.Flowchart.Services.StepNodes.Container.NodesReposition;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;

public sealed class IfNodeViewModel : FixedChildsContainerNodeViewModel
{
    public IfNodeViewModel(
        ContainerNodeViewModel parentContainerNode,
        ExecutableStep step,
        FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }

    /// <summary>
    /// Overrides the base hook so this container's child nodes use the horizontal-left layout.
    /// </summary>
    private protected override void InitRepositionService()
        => _repositionService = new HorizontalLeftNodesRepositionService(this);
}
