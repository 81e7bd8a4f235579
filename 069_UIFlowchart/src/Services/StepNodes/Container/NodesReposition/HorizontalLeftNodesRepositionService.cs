/*
 * Lays out a container's children in a row from left to right, each BetweenItemsDistance after the
 * previous node's right edge, all at one y below the container header.
 */
namespace UI.Flowchart.Services.StepNodes.Container.NodesReposition
{
    using UI.Flowchart.ViewModels.StepNodes;
    using UI.Flowchart.ViewModels.StepNodes.Containers;
    using UI.Flowchart.ViewModels.StepNodes.Virtual;

    internal sealed class HorizontalLeftNodesRepositionService : NodesRepositionService
    {
        private const float BetweenItemsDistance = 50;

        internal HorizontalLeftNodesRepositionService(ContainerNodeViewModel containerNode) : base(containerNode)
        {

        }

        protected override (float X, float Y) GetInitialCoordinates(NodeViewModel previousChildNode)
        {
            float x = 0;
            float y = 0;

            // The first child starts 25 from the left: x 25 in the root, or container X + 25. A
            // later child follows the previous one, so X 100 and width 80 give 230. y stays 0
            // because SetItemCoordinates ignores it.
            if (_containerNode.IsRoot && null == previousChildNode)
            {
                x = 25;
            }
            else if (!_containerNode.IsRoot && null == previousChildNode)
            {
                x = _containerNode.X + 25;
            }
            else if (null != previousChildNode)
            {
                x = previousChildNode.X + previousChildNode.Width + BetweenItemsDistance;
            }            

            return (x, y);
        }

        protected override void SetItemCoordinates(NodeViewModel item, ref float x, ref float y, bool rewriteItemsCurrentPosition = true)
        {
            // Every item sits BetweenItemsDistance below the header, e.g. container Y 0 and header
            // 30 give 80.
            float realY = _containerNode.Y + _containerNode.HeaderHeight + BetweenItemsDistance;

            // A user-placed node keeps its spot unless rewriting is asked for, but x still
            // advances from the node's actual position.
            if (rewriteItemsCurrentPosition || !item.HasUserSetPosition)
            {
                item.SetPosition(x, realY);
            }

            x = item.X + item.Width + BetweenItemsDistance;
        }
    }
}
