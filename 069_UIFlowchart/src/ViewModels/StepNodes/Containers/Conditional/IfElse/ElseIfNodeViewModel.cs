/*
 * A container node that only passes its parent container, step and flowchart to the base
 * constructor.
 */
using VALVINOR.Logic;
using System.Numerics;

using UI.Flowchart.Enums;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;

public sealed class ElseIfNodeViewModel : ContainerNodeViewModel
{
    public ElseIfNodeViewModel(
        ContainerNodeViewModel parentContainerNode,
        ExecutableStep step,
        FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}
