namespace VALVINOR.XPath.Axis
{
    /// <summary>
    /// Represent interface for XPath processing
    /// </summary>
    /// <typeparam name="T">Node type</typeparam>
    public interface INodeContext<T> where T : class, INode<T>
    {
        /// <summary>
        /// Node
        /// </summary>
        T Node { get; }
        
        /// <summary>
        /// XPath settings
        /// </summary>
        XPathSettings XPathSettings { get; }
    }
}
