/*
 * Keeps a node's position and its step's PositionOnFlowchart in sync in both directions. Activate
 * sets up two subscriptions, both handled on the main thread. When a drag starts, the moving
 * nodes' step data is recorded as the old state. When it ends, step positions are written and one
 * drag event with old and new data is raised through the step, unless nothing moved. When the
 * step's position changes on the model side, the node moves there, its nested children shift by
 * the same delta, and min positions and the parent container's size are refreshed.
 */
using VALVINOR.Logic;
using VALVINOR.Logic.Steps.Events;
using ReactiveUI;
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.StepNodes
{
    /// <summary>
    /// Encapsulates functionality related to synchronizing positions between viewmodels and models.
    /// </summary>
    internal sealed class PositionSynchronizationService
    {
        private readonly NodeViewModel _node;
        /// <summary>
        /// Filled with a fixed list at drag start and cleared at drag end.
        /// </summary>
        private IEnumerable<FlowchartNodeDragActionData>? _nodesDragData;

        internal PositionSynchronizationService(NodeViewModel node)
            => _node = node;

        private AbstractStep? Step => _node.Step;
        private FlowchartViewModel Flowchart => _node.Flowchart;

        private IEnumerable<NodeViewModel> MovingNodes
        {
            get
            {
                // A selected drag moves every selected node plus this one. Each is replaced by its
                // top-level selected parent and duplicates are removed, so a selected node inside
                // a selected container is represented only by the container.
                return _node.IsSelected == false
                     ? Enumerable.Repeat(_node, 1)
                     : Flowchart.SelectedNodes.Append(_node).Select(x => x.GetTopLevelSelectedParent() ?? x).Distinct();
            }
        }

        internal void Activate(CompositeDisposable d)
        {
            BindViewModelToModelChanges(d);
            BindModelToViewModelChanges(d);
        }

        private void BindViewModelToModelChanges(CompositeDisposable d)
        {
            // WhenAnyValue emits the current value on subscription; Skip(1) drops it so only real
            // changes reach the handler.
            _node.WhenAnyValue(x => x.IsDragging)
                                        .Skip(1)
                                        .Select(_ => (_node, this))
                                        .ObserveOn(RxApp.MainThreadScheduler)
                                        .Subscribe(x => x.Item2.HandleDragStateChanged(x._node.IsDragging, x._node.IsDraggingOverContainer))
                                        .DisposeWith(d);

        }

        private void BindModelToViewModelChanges(CompositeDisposable d)
        {
            var step = Step;
            // A node without a step has no model position to follow.
            if (step == null)
                return;

            step.WhenAnyValue(x => x.PositionOnFlowchart)
                .Skip(1)
                .Select(pos => (_node, pos, this))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // If the positions are null or equal there is no action to take.
                    if (x.pos == null || (x._node.X == x.pos.Value.X && x._node.Y == x.pos.Value.Y))
                        return;

                    // Min positions of the node and its nested children are removed before the
                    // move and set relative to the parent again after it.
                    x._node.RemoveMinPos();
                    foreach (var item in x._node.EnumerateNestedChildItems().OfType<NodeViewModel>())
                    {
                        item.RemoveMinPos();
                    }

                    var oldX = x._node.X;
                    var oldY = x._node.Y;

                    var newX = x.pos.Value.X;
                    var newY = x.pos.Value.Y;

                    // Children are shifted by this delta so they keep their offsets. For example,
                    // a move from (0, 0) to (30, 10) shifts each child by (30, 10).
                    var xChange = newX - oldX;
                    var yChange = newY - oldY;

                    x._node.SetPosition(newX, newY);
                    x._node.NodeDragService.ShiftChildItems(xChange, yChange);

                    x._node.SetMinPosRelativeToParent();
                    foreach (var item in x._node.EnumerateNestedChildItems().OfType<NodeViewModel>())
                    {
                        item.SetMinPosRelativeToParent();
                    }

                    x._node.ParentContainerNode?.UpdateSize(true);
                })
                .DisposeWith(d);
        }

        private void HandleDragStateChanged(bool isDragging, bool isDraggingOverContainer)
        {
            // If we are hovering a container, we should not update the Step position, as this will pull the node out of the
            // container.
            if (isDraggingOverContainer)
                return;

            if (isDragging)
            {
                // ToList fixes the set of nodes at drag start, so a selection change during the
                // drag does not change which nodes are reported.
                _nodesDragData = MovingNodes.Select(n => new FlowchartNodeDragActionData(n))
                                            .ToList();
                foreach (var node in _nodesDragData)
                {
                    node.SetCurrentStepDataAsOld();
                }
            }
            else
            {
                NotifyScriptOnFlowchartStepsMoved();
                _nodesDragData = null;
            }
        }

        private void NotifyScriptOnFlowchartStepsMoved()
        {
            if (_nodesDragData == null)
                return;

            // Updates the step positions of the moving nodes.
            foreach (var node in MovingNodes)
                SetStepPosition(node, notifyScript: false);

            // New step data is read only after the step positions were written above, without
            // notifying the script.
            foreach (var node in _nodesDragData)
                node.SetCurrentStepDataAsNew();

            // If the old and new positions are the same for all nodes, we do not want to raise the event.
            if (_nodesDragData.All(x => x.OldPosition == x.NewPosition))
                return;

            // All moved nodes are reported in one event raised through this node's step; if the
            // node has no step, nothing is raised.
            var dragData = _nodesDragData.Select(x => x.ToStepDragData());

            _node.Step?.RaiseFlowchartStepsDragged(dragData);
            _nodesDragData = null;
        }

        internal void SetStepPosition(NodeViewModel node, bool notifyScript = true)
        {
            node.Step?.SetFlowchartStepPosition(new Vector2(node.X, node.Y), notifyScript);

            // Also need to update all child nodes if node is a container.
            if (node is ContainerNodeViewModel container)
            {
                foreach (var child in container.ChildNodes)
                {
                    // Children are written without notifying, so at most the outer call notifies
                    // the script.
                    SetStepPosition(child, notifyScript: false);
                }
            }
        }
    }
}
