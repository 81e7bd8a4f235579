/*
 * Lays out a container's children in a column, all at container X + 25, each BetweenItemsDistance
 * below the bottom of the previous node.
 */
namespace UI.Flowchart.Services.StepNodes.Container.NodesReposition
{
    using UI.Flowchart.ViewModels.StepNodes;
    using UI.Flowchart.ViewModels.StepNodes.Containers;
    using UI.Flowchart.ViewModels.StepNodes.Virtual;

    internal sealed class VerticalLeftNodesRepositionService : NodesRepositionService
    {
        private const float BetweenItemsDistance = 50;

        internal VerticalLeftNodesRepositionService(ContainerNodeViewModel containerNode) : base(containerNode)
        {

        }

        protected override (float X, float Y) GetInitialCoordinates(NodeViewModel previousChildNode)
        {
            float y = 0;

            // The first child gets y 25 in the root, or 25 under the header otherwise. A later
            // child follows the previous one, so Y 100 and height 60 give 210. The returned x is 0
            // because SetItemCoordinates ignores it.
            if (_containerNode.IsRoot && null == previousChildNode)
            {
                y = 25;
            }
            else if (!_containerNode.IsRoot && null == previousChildNode)
            {
                y = _containerNode.Y + _containerNode.HeaderHeight + 25;
            }
            else if (null != previousChildNode)
            {
                y = previousChildNode.Y + previousChildNode.Height + BetweenItemsDistance;
            }

            return (0, y);
        }

        protected override void SetItemCoordinates(NodeViewModel item, ref float x, ref float y, bool rewriteItemsCurrentPosition = true)
        {
            float realX = _containerNode.X + 25;

            // A user-placed node keeps its spot unless rewriting is asked for, but the next y is
            // counted from the node's actual position.
            if (rewriteItemsCurrentPosition || !item.HasUserSetPosition)
            {
                item.SetPosition(realX, y);
            }

            y = item.Y + item.Height + BetweenItemsDistance;
        }
    }
}
