using VALVINOR.Logic;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.StepNodes.Virtual;

/// <summary>
/// A node for a step that only redirects flow (go to, return from container). Such nodes do not
/// count as a container's children, are skipped as layout anchors and are not dragged with a
/// selection.
/// </summary>
public abstract class VirtualNodeViewModel : SingleNodeViewModel
{
    protected VirtualNodeViewModel(ContainerNodeViewModel parentContainerNode, ExecutableStep step, FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}

public sealed class GoToNodeViewModel : VirtualNodeViewModel
{
    public GoToNodeViewModel(ContainerNodeViewModel parentContainerNode, ExecutableStep step, FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}

public sealed class ReturnFromContainerNodeViewModel : VirtualNodeViewModel
{
    public ReturnFromContainerNodeViewModel(ContainerNodeViewModel parentContainerNode, ExecutableStep step, FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
    }
}
