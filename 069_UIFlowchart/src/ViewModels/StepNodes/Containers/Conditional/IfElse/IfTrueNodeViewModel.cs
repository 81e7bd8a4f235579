/*
 * A container node for the true branch that adds nothing to the base container.
 */
using VALVINOR.Logic;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;

public sealed class IfTrueNodeViewModel : ContainerNodeViewModel
{
    public IfTrueNodeViewModel(
        ContainerNodeViewModel parentContainerNode,
        ExecutableStep step,
        FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}
