/*
 * For arrows from a container's internal header connector, puts the GoTo or Return slot at index 0
 * inside the start node's own step, not after it in its parent container. All other behaviour
 * comes from the GoTo-and-return base class.
 */
namespace UI.Flowchart.Services.ScriptModifiers
{
    using UI.Flowchart.Models;
    using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
    using UI.Flowchart.ViewModels.StepNodes;
    using UI.Flowchart.ViewModels.StepNodes.Containers;

    internal class InternalContainerHeaderConnectorScriptModifier : GoToAndReturnBasedScriptModifier<InternalContainerHeaderConnectorViewModel>
    {
        internal InternalContainerHeaderConnectorScriptModifier(ContainerNodeViewModel node) : base(node)
        {

        }

        internal override StepPosition GetGoToStepPosition(NodeViewModel startNode)
        {
            var startNodeStep = startNode.Step;

            // A start node without a step yields null, so the base class makes no change.
            if (null == startNodeStep)
            {
                return null;
            }

            return new StepPosition(startNodeStep, 0);
        }

        internal override StepPosition GetReturnStepPosition(NodeViewModel startNode)
        {
            return GetGoToStepPosition(startNode);
        }
    }
}
