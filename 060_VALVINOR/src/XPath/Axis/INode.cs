using System.Collections.Generic;

namespace VALVINOR.XPath.Axis
{
    /// <summary>
    /// The self-referencing constraint means parent and child nodes have the same type as the node
    /// itself.
    /// </summary>
    public interface INode<T> where T : class, INode<T>
    {
        /// <summary>
        /// Parent node
        /// </summary>
        T ParentNode { get; }

        /// <summary>
        /// Child nodes
        /// </summary>
        IReadOnlyList<T> ChildNodes { get; }
    }
}
