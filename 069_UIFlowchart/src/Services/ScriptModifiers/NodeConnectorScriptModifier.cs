/*
 * Base for modifiers that rewrite the script when the user connects or disconnects an arrow on a
 * node. Activate subscribes to the node's ConnectionChangedByUser event and Deactivate
 * unsubscribes. In between, each event whose arrow source connector is exactly
 * TNodeConnectorViewModel becomes one ModifyScriptToMatchArrow call: with the arrow's start and
 * end nodes on attach, or with the start node and null on detach.
 */
namespace UI.Flowchart.Services.ScriptModifiers
{
    using System;
    using System.Reactive.Disposables;
    using UI.Flowchart.Enums;
    using UI.Flowchart.Models;
    using UI.Flowchart.ViewModels.Connectors;
    using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
    using UI.Flowchart.ViewModels.StepNodes;

    internal abstract class NodeConnectorScriptModifier<TNodeConnectorViewModel> : INodeConnectorScriptModifier
        where TNodeConnectorViewModel : NodeConnectorViewModel
    {
        protected readonly NodeViewModel _node;

        private protected abstract void ModifyScriptToMatchArrow(NodeViewModel startNode, NodeViewModel endNode);

        private protected NodeConnectorScriptModifier(NodeViewModel node)
        {
            _node = node;
        }

        /// <summary>
        /// Deactivate must be called to remove the handler; calling Activate twice subscribes it
        /// twice.
        /// </summary>
        void INodeConnectorScriptModifier.Activate(CompositeDisposable d)
        {
            _node.ConnectionChangedByUser += HandleNodeConnectionChangedByUser;
        }

        void INodeConnectorScriptModifier.Deactivate()
        {
            _node.ConnectionChangedByUser -= HandleNodeConnectionChangedByUser;
        }

        private void HandleNodeConnectionChangedByUser(object sender, ConnectionChangedEventArgs e)
        {
            // Exact type match: a subclass of TNodeConnectorViewModel does not pass, so each
            // modifier reacts only to its own connector type.
            if (e.Arrow.SourceNodeConnector.GetType() != typeof(TNodeConnectorViewModel))
            {
                return;
            }

            if (ConnectionAction.Attached == e.Action)
            {
                UpdateScriptOnAttach(e.ArrowConnector);
            }
            else if (ConnectionAction.Detached == e.Action)
            {
                UpdateScriptOnDetach(e.ArrowConnector, e.Node);
            }
        }

        private void UpdateScriptOnAttach(ArrowConnectorViewModel attachedArrowConnector)
        {
            var arrow = attachedArrowConnector.Arrow;
            var startArrowConnector = arrow.StartArrowConnector;
            var endArrowConnector = arrow.EndArrowConnector;
            var startArrowAttachedNode = startArrowConnector.AttachedNode;
            var endArrowAttachedNode = endArrowConnector.AttachedNode;

            // Both ends must be attached; a half-connected arrow causes no change.
            if (null == startArrowAttachedNode || null == endArrowAttachedNode)
            {
                return;
            }

            ModifyScriptToMatchArrow(startArrowAttachedNode, endArrowAttachedNode);
        }

        private void UpdateScriptOnDetach(ArrowConnectorViewModel detachedArrowConnector, NodeViewModel detachedNode)
        {
            // If the start connector was detached, the detached node was the arrow's start;
            // otherwise the start is whatever remains on the opposite connector. Either way the
            // start is passed with a null end.
            var currentArrowNode = detachedArrowConnector.IsStart ? detachedNode : detachedArrowConnector.OppositeConnector.AttachedNode;

            if (null == currentArrowNode)
            {
                return;
            }

            ModifyScriptToMatchArrow(currentArrowNode, null);
        }
    }
}
