/*
 * Builds XPathSettings from a node context and an anchor node context.
 */
namespace VALVINOR.XPath.Axis
{
    public interface IAnchorBuilder<T> where T : class, INode<T>
    {
        XPathSettings BuildAnchor(INodeContext<T> nodeContext, INodeContext<T> anchorNodeContext);
    }
}
