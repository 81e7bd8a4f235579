/*
 * Keeps a node's ZIndex in step with its drag, selection and GlobalIndex changes. A node that is
 * dragged, selected or inside a selected parent is raised above every item on the flowchart, with
 * its nested children stacked above it. Otherwise, it and its children go back to their steps'
 * GlobalIndex. A GlobalIndex change updates only this node.
 */
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.StepNodes
{
    /// <summary>
    /// Encapsulates functionality related to updating <see cref="NodeViewModel.ZIndex"/>.
    /// </summary>
    internal sealed class NodeZIndexUpdater
    {
        private readonly NodeViewModel _node;

        internal NodeZIndexUpdater(NodeViewModel node)
            => _node = node;

        internal void Activate()
        {
            _node.PropertyChanged += HandleNodePropertyChanged;
        }

        internal void Deactivate()
        {
            _node.PropertyChanged -= HandleNodePropertyChanged;
        }

        private void HandleNodePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_node.IsDragging) ||
                      e.PropertyName == nameof(_node.IsSelected))
            {
                // A child of a selected container is raised too, so it stays above that
                // container's raised ZIndex.
                if (_node.IsDragging
                    || _node.IsSelected
                    || _node.EnumerateParents().Any(n => n.IsSelected))
                {
                    SetTopMostZIndex(_node);
                }
                else
                {
                    SetZIndexAsGlobalIndexRecursive(_node);
                }
            }
            else if (e.PropertyName == nameof(_node.GlobalIndex))
            {
                // Unlike the drag and selection branch, this one does not recurse into children.
                if (_node.EnumerateParents().Any(n => n.IsSelected))
                {
                    SetTopMostZIndex(_node);
                }
                else
                {
                    SetZIndexAsGlobalIndex(_node);
                }
            }
        }

        private void SetTopMostZIndex(NodeViewModel node)
        {
            // Example: if the highest ZIndex on the flowchart is 7, the node gets 8. The value is
            // computed once, before any child is changed.
            var highestZIndex = node.Flowchart.Items.Max(x => x.ZIndex) + 1;

            if (node is ContainerNodeViewModel container)
            {
                foreach (var child in container.ChildNodes)
                {
                    SetZIndexRelativeToParentRecursive(child, highestZIndex);
                }
            }

            node.ZIndex = highestZIndex;
        }

        private void SetZIndexRelativeToParentRecursive(NodeViewModel node, int parentZIndex)
        {
            var zIndex = GetZIndexRelativeToParent(node, parentZIndex);

            if (node is ContainerNodeViewModel container)
            {
                foreach (var child in container.ChildNodes)
                {
                    SetZIndexRelativeToParentRecursive(child, zIndex);
                }
            }

            node.ZIndex = zIndex;
        }

        /// <summary>
        /// A child's ZIndex is its parent's plus its Index plus one. With a parent at 8, the child
        /// at Index 0 gets 9 and the one at Index 2 gets 11.
        /// </summary>
        private int GetZIndexRelativeToParent(NodeViewModel node, int parentZIndex)
            => parentZIndex + node.Index + 1;

        private void SetZIndexAsGlobalIndexRecursive(NodeViewModel node)
        {
            SetZIndexAsGlobalIndex(node);

            if (node is ContainerNodeViewModel container)
            {
                foreach (var child in container.ChildNodes)
                {
                    SetZIndexAsGlobalIndexRecursive(child);
                }
            }
        }

        private void SetZIndexAsGlobalIndex(NodeViewModel node)
        {
            // Nodes without a step keep their current ZIndex.
            if (node.Step == null)
                return;

            node.ZIndex = node.Step.GlobalIndex;
        }
    }
}
