/*
 * Positions a container's child nodes, with subclasses choosing the direction. Activate subscribes
 * to child-collection changes and lays out existing children once without overriding user-set
 * positions; Deactivate unsubscribes. RepositionChildItems walks from a given child to the end,
 * passing running coordinates from one SetItemCoordinates call to the next, then updates the
 * container's size. RepositionChildItem places one node relative to its nearest non-virtual
 * predecessor. Added nodes are placed and then nudged until none sits exactly on another child.
 */
namespace UI.Flowchart.Services.StepNodes.Container.NodesReposition
{
    using System;
    using System.Linq;
    using System.Reactive.Disposables;
    using UI.Flowchart.Enums;
    using UI.Flowchart.Models.EventArgs;
    using UI.Flowchart.ViewModels.StepNodes;
    using UI.Flowchart.ViewModels.StepNodes.Containers;
    using UI.Flowchart.ViewModels.StepNodes.Virtual;

    internal abstract class NodesRepositionService
    {
        /// <summary>
        /// Added to both X and Y of an added node that lands exactly on another child, moving it 10
        /// up and 10 left each time.
        /// </summary>
        private const float NewNodePositionOffset = -10;
        protected readonly ContainerNodeViewModel _containerNode;

        protected abstract (float X, float Y) GetInitialCoordinates(NodeViewModel previousChildNode);

        protected abstract void SetItemCoordinates(NodeViewModel item, ref float x, ref float y, bool rewriteItemsCurrentPosition = true);

        private protected NodesRepositionService(ContainerNodeViewModel containerNode)
        {
            _containerNode = containerNode;
        }

        internal void Activate(CompositeDisposable d)
        {
            _containerNode.ChildCollectionChanged += HandleContainerChildCollectionChanged;

            var firstNode = _containerNode.ChildNodes.FirstOrDefault();

            if (null != firstNode)
            {
                // false keeps positions the user set; only the other nodes are placed.
                RepositionChildItems(firstNode, false);
            }
        }

        internal void Deactivate()
        {
            _containerNode.ChildCollectionChanged -= HandleContainerChildCollectionChanged;
        }

        internal void RepositionChildItems(NodeViewModel startChildNode, bool rewriteItemsCurrentPosition = true)
        {           
            // Children before startChildNode are not moved; the nearest of them only seeds the
            // starting coordinates.
            int indexOfStartItem = _containerNode.ChildNodes.IndexOf(startChildNode);
            var previousChildNode = GetPreviousChildNode(indexOfStartItem);
            var (x, y) = GetInitialCoordinates(previousChildNode);

            for (int i = indexOfStartItem; i < _containerNode.ChildNodes.Count; i++)
            {
                NodeViewModel item = _containerNode.ChildNodes[i];

                // Skipped nodes do not advance the running coordinates, so the next node takes
                // their place in the sequence.
                if (!item.ParticipatesInReposition)
                {
                    continue;
                }

                SetItemCoordinates(item, ref x, ref y, rewriteItemsCurrentPosition);
            }

            // The container's size is updated once, after every child has been placed.
            _containerNode.UpdateSize(true);
        }

        /// <summary>
        /// Unlike RepositionChildItems, this moves no later siblings and leaves the container size
        /// unchanged.
        /// </summary>
        internal void RepositionChildItem(NodeViewModel childNode, bool rewriteItemsCurrentPosition = true)
        {
            if (!childNode.ParticipatesInReposition)
            {
                return;
            }

            int indexOfChildNode = _containerNode.ChildNodes.IndexOf(childNode);
            var previousChildNode = GetPreviousChildNode(indexOfChildNode);
            var (x, y) = GetInitialCoordinates(previousChildNode);

            SetItemCoordinates(childNode, ref x, ref y, rewriteItemsCurrentPosition);
        }

        /// <summary>
        /// It doesn't return virtual node, because we don't want to alter the end of the list
        /// </summary>
        private NodeViewModel GetPreviousChildNode(int currentIndex)
        {
            if (null == _containerNode.ChildNodes)
            {
                return null;
            }

            // Scans backward, skipping virtual and null entries; at index 0 the loop does not run
            // and null is returned, which GetInitialCoordinates treats as the first child.
            for (int i = currentIndex - 1; i >= 0; i--)
            {
                var node = _containerNode.ChildNodes[i];

                if (node is VirtualNodeViewModel)
                {
                    continue;
                }

                if (null != node)
                {
                    return node;
                }
            }

            return null;
        }

        private void HandleContainerChildCollectionChanged(object sender, ChildCollectionChangedEventArgs e)
        {
            if (ChildCollectionChangedAction.Added == e.ChildCollectionChangedAction)
            {
                var addedNode = e.AffectedChildNode;
                RepositionChildItem(addedNode, false);

                // Uses exact float equality with any other child. Example: an added node at (100,
                // 100) over a child at (100, 100) moves to (90, 90), and if another child sits
                // there it moves on to (80, 80), until no exact match is left.
                var duplicate = _containerNode.ChildNodes.LastOrDefault(n => n != addedNode && n.X == addedNode.X && n.Y == addedNode.Y);

                while (null != duplicate)
                {
                    addedNode.SetPosition(duplicate.X + NewNodePositionOffset, duplicate.Y + NewNodePositionOffset);
                    duplicate = _containerNode.ChildNodes.LastOrDefault(n => n != addedNode && n.X == addedNode.X && n.Y == addedNode.Y);
                }
            }
        }
    }
}
