using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.StepNodes;

/// <summary>
/// The script's entry, first in the root container; it has no step and its arrow leads to the
/// first step.
/// </summary>
public sealed class StartNodeViewModel : SingleNodeViewModel
{
    public StartNodeViewModel(ContainerNodeViewModel parentContainerNode, FlowchartViewModel flowchart)
        : base(parentContainerNode, null, flowchart)
    {
    }
}
