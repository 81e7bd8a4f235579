/*
 * Moves the items that must follow a dragged node and keeps their minimum positions in step with
 * the drag. Activate subscribes to the node's property and bounds events. When IsDragging turns
 * true, the set of items to shift is chosen, and each later position change of the dragged node
 * adds the same x and y delta to every one of them. Whenever IsDragging or IsDraggingOverContainer
 * changes, the current drag state decides whether those nodes' minimum positions are removed,
 * aligned as a group, or reset relative to their parents. ShiftChildItems lets
 * PositionSynchronizationService move a node's nested children by a given delta.
 */
using System.ComponentModel;
using System.Numerics;
using System.Reactive.Disposables;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.StepNodes
{
    /// <summary>
    /// Encapsulates functionality related to dragging <see cref="NodeViewModel"/>'s.
    /// </summary>
    internal sealed class NodeDragService
    {
        private readonly NodeViewModel _node;
        /// <summary>
        /// Set when a drag starts and kept afterwards. The multi-selection source is an iterator,
        /// so it is re-evaluated against the current selection each time it is enumerated.
        /// </summary>
        private IEnumerable<FlowchartItemViewModel>? _itemsToShift = null;

        internal NodeDragService(NodeViewModel node)
            => _node = node;

        /// <summary>
        /// Get the current <see cref="NodeDragState"/>.
        /// </summary>
        private NodeDragState DragState
        {
            get
            {
                // Hovering a container is checked before selection, so it wins over
                // multi-selection. A node that is neither dragging nor over a container is in
                // None.
                if (!(_node.IsDragging || _node.IsDraggingOverContainer))
                    return NodeDragState.None;
                if (_node.IsDraggingOverContainer)
                    return NodeDragState.DragOverContainer;
                // Multi-select needs this node to be selected along with at least one other
                // selected node. A node selected alone counts as a regular drag.
                if (_node.IsSelected && _node.Flowchart.Nodes.Any(n => n != _node && n.IsSelected))
                    return NodeDragState.MultiSelectDrag;
                else
                    return NodeDragState.RegularDrag;
            }
        }

        internal void Activate(CompositeDisposable d)
        {
            _node.PropertyChanged += HandleNodePropertyChanged;
            _node.BoundsChanged += HandleNodePositionChanged;
        }

        internal void Deactivate()
        {
            _node.PropertyChanged -= HandleNodePropertyChanged;
            _node.BoundsChanged -= HandleNodePositionChanged;
        }

        internal void ShiftChildItems(float xChange, float yChange)
        {
            var children = _node.EnumerateNestedChildItems();
            ShiftItems(children, xChange, yChange);
        }

        private void HandleNodePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_node.IsDragging))
            {
                // The mode is chosen only when the drag starts, so later position events keep
                // shifting that choice. Min positions are updated on both drag start and drag end.
                if (_node.IsDragging)
                    PrepareItemsToShift();

                UpdateMinPosOnDragStateChanged();
            }
            else if (e.PropertyName == nameof(_node.IsDraggingOverContainer))
            {
                UpdateMinPosOnDragStateChanged();
            }
        }

        private void HandleNodePositionChanged(object? sender, BoundsChangedEventArgs e)
        {
            // Not dragging or nothing to shift => no action necessary.
            if (_node.IsDragging == false || e.IsPositionChanged == false || _itemsToShift == null)
                return;

            var oldX = e.OldX;
            var oldY = e.OldY;

            var newX = e.NewX;
            var newY = e.NewY;

            // Example: a move from (10, 40) to (25, 30) gives a delta of (15, -10), which is added
            // to every item to shift.
            var xChange = newX - oldX;
            var yChange = newY - oldY;

            ShiftItems(_itemsToShift, xChange, yChange);

            // Outside a container hover, the parent container is resized to fit the moved node;
            // while hovering, no resize is requested.
            if (_node.IsDraggingOverContainer == false)
                _node.ParentContainerNode?.UpdateSize(true);
        }

        #region RegularDrag

        private IEnumerable<FlowchartItemViewModel> GetItemsToShiftInRegularMode()
            => _node.EnumerateNestedChildItems();

        #endregion

        #region MultiSelectionMode

        private IEnumerable<FlowchartItemViewModel> GetItemsToShiftInMultiSelectionMode()
        {
            // While hovering a container, only selected nodes that allow it are moved along.
            IEnumerable<NodeViewModel> selectedNodes =
                _node.IsDraggingOverContainer ? _node.Flowchart.SelectedNodes.Where(n => n.AllowDragOverContainer)
                                              : _node.Flowchart.SelectedNodes;

            foreach (var selectedNode in selectedNodes)
            {
                // The dragged node is left out because its own position is already changing.
                if (selectedNode != _node)
                    yield return selectedNode;

                // A node nested inside another selected node has its children yielded by that node.
                if (selectedNode.EnumerateParents(false).Any(selectedNodes.Contains))
                    continue;

                var nestedChildItems = selectedNode.EnumerateNestedChildItems();
                foreach (var nestedChild in nestedChildItems)
                {
                    // Selected children are skipped here because they are yielded as selected
                    // nodes; yielding them here too would shift them twice.
                    if (!selectedNodes.Contains(nestedChild))
                        yield return nestedChild;
                }
            }
        }

        #endregion

        private void ShiftItems(IEnumerable<FlowchartItemViewModel> itemsToShift, float xChange, float yChange)
        {
            foreach (var c in itemsToShift)
                c.AddToPosition(xChange, yChange);
        }

        private void PrepareItemsToShift()
        {
            // Selection, not the drag state, picks the mode. A lone selected node still goes
            // through multi-selection, which then yields only its nested children.
            if (_node.IsSelected)
                _itemsToShift = GetItemsToShiftInMultiSelectionMode();
            else
                _itemsToShift = GetItemsToShiftInRegularMode();
        }

        private void UpdateMinPosOnDragStateChanged()
        {
            var dragState = DragState;
            // Only NodeViewModel items get min-position updates; other items in the set are moved
            // but not touched here. Nothing happens before the first drag has prepared a set.
            var itemsToShift = _itemsToShift?.OfType<NodeViewModel>();

            if (_itemsToShift == null)
                return;

            if (dragState == NodeDragState.RegularDrag)
                UpdateMinPosOnRegularDrag(itemsToShift!);
            else if (dragState == NodeDragState.MultiSelectDrag)
                UpdateMinPosOnMultiSelectDrag(itemsToShift!);
            else if (dragState == NodeDragState.DragOverContainer)
                UpdateMinPosOnDragOverContainer(itemsToShift!);
            else if (dragState == NodeDragState.None)
                UpdateMinPosOnNoDrag(itemsToShift!);

            return;

            void UpdateMinPosOnRegularDrag(IEnumerable<NodeViewModel> nodesToShift)
            {
                foreach (var item in nodesToShift)
                    item.RemoveMinPos();
            }

            void UpdateMinPosOnMultiSelectDrag(IEnumerable<NodeViewModel> nodesToShift)
            {
                var allNodes = nodesToShift.Append(_node);
                // Picks the node, other than the dragged one, whose current position is nearest
                // its min position. First throws if there is no such node.
                var topLeftNode = allNodes.Where(n => n != _node)
                                          .OrderBy(n => Vector2.Distance(new(n.MinX, n.MinY), new(n.X, n.Y)))
                                          .First();

                // The reference node's own min is set first, because the offsets below build on
                // it.
                topLeftNode.SetMinPosRelativeToParent();
                foreach (var item in allNodes)
                {
                    // Each node's min is offset from the reference node's min by the same amount
                    // as their positions, so the group is limited as one. Example: a reference at
                    // X 100 with MinX 20 gives a node at X 150 a MinX of 70.
                    var minX = topLeftNode.MinX + (item.X - topLeftNode.X);
                    var minY = topLeftNode.MinY + (item.Y - topLeftNode.Y);
                    item.SetMinPos(minX, minY);
                }
            }

            // Regular drag and container hover both remove the limits, but only container hover
            // also clears the dragged node's own limits.
            void UpdateMinPosOnDragOverContainer(IEnumerable<NodeViewModel> nodesToShift)
            {
                foreach (var item in nodesToShift.Append(_node))
                    item.RemoveMinPos();
            }

            // When the drag ends, every shifted node and the dragged node get min positions again,
            // relative to their parents.
            void UpdateMinPosOnNoDrag(IEnumerable<NodeViewModel> nodesToShift)
            {
                foreach (var item in nodesToShift.Append(_node))
                {
                    item.SetMinPosRelativeToParent();
                }
            }
        }
    }
}
