using UI.Flowchart.ViewModels;

namespace UI.Controls.Flowchart;

/// <summary>
/// A flowchart visual that can be pooled: realized for a view model, then virtualized and reused.
/// </summary>
public interface IFlowchartItem
{
    FlowchartItemViewModel CurrentViewModel { get; }

    FlowchartItemViewModel PreviousViewModel { get; }

    void SetRealizedState(FlowchartItemViewModel newViewModel);

    void SetVirtualizedState();
}

public enum VirtualizationState
{
    Virtualized,
    Realized
}
