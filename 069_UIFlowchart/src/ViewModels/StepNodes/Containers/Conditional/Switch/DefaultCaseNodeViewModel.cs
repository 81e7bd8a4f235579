/*
 * A container node for a switch's default case with no behavior beyond the base container.
 */
using VALVINOR.Logic;

using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.Switch;

public sealed class DefaultCaseNodeViewModel : ContainerNodeViewModel
{
    public DefaultCaseNodeViewModel(
        ContainerNodeViewModel parentContainerNode,
        ExecutableStep step,
        FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}
