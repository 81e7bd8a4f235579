/*
 * Keeps the GUID property of a conditional GoTo node's step in line with the arrow from its true
 * connector: attaching sets it to the target step's Id, and detaching sets it to null. No steps
 * are added or removed.
 */
namespace UI.Flowchart.Services.ScriptModifiers
{
    using System.Linq;
    using VALVINOR.Core;
    using VALVINOR.Logic;
    using UI.Flowchart.Enums;
    using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;
    using UI.Flowchart.ViewModels.StepNodes;

    internal class GoToConditionTrueConnectorScriptModifier : NodeConnectorScriptModifier<GoToConditionTrueConnectorViewModel>
    {
        internal GoToConditionTrueConnectorScriptModifier(ConditionalGoToNodeViewModel node) : base(node)
        {

        }

        private protected override void ModifyScriptToMatchArrow(NodeViewModel startNode, NodeViewModel endNode)
        {
            var goToStep = (_node as ConditionalGoToNodeViewModel)?.Step as ExecutableStep;
            // The property is looked up by the exact name "GUID"; without that property nothing
            // changes.
            var guidProperty = goToStep?.Properties.FirstOrDefault(p => p.Name == "GUID");

            if (null == goToStep || null == guidProperty)
            {
                return;
            }

            if (null == endNode)
            {
                goToStep.SetPropertyValue(guidProperty, null);
            }
            else
            {
                // A target node without a step also leaves the GUID null.
                goToStep.SetPropertyValue(guidProperty, endNode.Step?.Id);
            }
        }
    }
}
