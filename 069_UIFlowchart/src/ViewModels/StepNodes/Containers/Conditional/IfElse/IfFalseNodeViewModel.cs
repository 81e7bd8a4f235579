/*
 * A container node for the false branch that adds nothing to the base container.
 */
using VALVINOR.Logic;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;

public sealed class IfFalseNodeViewModel : ContainerNodeViewModel
{
    public IfFalseNodeViewModel(
        ContainerNodeViewModel parentContainerNode,
        ExecutableStep step,
        FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}
