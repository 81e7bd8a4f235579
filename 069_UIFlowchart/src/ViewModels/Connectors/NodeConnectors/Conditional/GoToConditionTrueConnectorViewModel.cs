/*
 * A node connector for a ConditionalGoToNodeViewModel that differs only in its runtime type, which
 * matters wherever connector types are compared exactly.
 */
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;

public class GoToConditionTrueConnectorViewModel : NodeConnectorViewModel
{
    public GoToConditionTrueConnectorViewModel(
        ConditionalGoToNodeViewModel parentNode,
        FlowchartViewModel flowchart,
        NodeSide side,
        int positionIndex = 0,
        bool attachToHeader = false)
        : base(parentNode, flowchart, side, positionIndex, attachToHeader)
    {
    }
}
