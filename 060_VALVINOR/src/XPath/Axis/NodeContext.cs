/*
 * Pairs a node with its XPath settings; the static factory rejects a null node or null settings
 * before building the internal implementation, whose two properties are read-only after
 * construction.
 */
using System;

namespace VALVINOR.XPath.Axis
{
	public static class NodeContext
	{
		public static INodeContext<T> Create<T>(
			T node,
			XPathSettings xPathSettings)
			where T : class, INode<T>
		{
			if (node == null)
			{
				throw new ArgumentNullException(nameof(node));
			}

			if (xPathSettings == null)
			{
				throw new ArgumentNullException(nameof(xPathSettings));
			}

			return new NodeContext<T>(node, xPathSettings);
		}
	}

	internal sealed class NodeContext<T> : INodeContext<T>
		where T : class, INode<T>
	{
		internal NodeContext(T node, XPathSettings xPathSettings)
		{
			Node = node;
			XPathSettings = xPathSettings;
		}

		public T Node { get; }

		public XPathSettings XPathSettings { get; }
	}
}
