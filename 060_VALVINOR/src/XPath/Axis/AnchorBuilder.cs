using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVINOR.XPath.Axis
{
	/// <summary>
	/// Builds a locator for a target node relative to an anchor node, by appending axis steps to a
	/// copy of the anchor's locator. Steps use "*" with a 1-based position, e.g. "ancestor::*" [2].
	/// </summary>
	public class AnchorBuilder<T> : IAnchorBuilder<T>
		where T : class, INode<T>
	{
		private const string AncestorAxisName = "ancestor";
		private const string AnyNodeName = "*";
		private const string AxisNameSeparator = "::";
		private const string ChildAxisName = "child";
		private const string FollowingSiblingAxisName = "following-sibling";
		private const string PrecedingSiblingAxisName = "preceding-sibling";

		public AnchorBuilder()
			: this(EqualityComparer<T>.Default)
		{
		}

		public AnchorBuilder(IEqualityComparer<T> comparer)
		{
			Comparer = comparer;
		}

		protected IEqualityComparer<T> Comparer { get; }

		public virtual XPathSettings BuildAnchor(
			INodeContext<T> nodeContext,
			INodeContext<T> anchorNodeContext)
		{
			if (nodeContext == null)
			{
				throw new ArgumentNullException(nameof(nodeContext));
			}

			if (anchorNodeContext == null)
			{
				throw new ArgumentNullException(nameof(anchorNodeContext));
			}

			var node = nodeContext.Node;
			var anchorNode = anchorNodeContext.Node;
			// Works on a copy so the anchor context's own locator is left unchanged.
			var xpathSettings = anchorNodeContext.XPathSettings.Clone();

			if (NodeHelper.IsAncestorOf(anchorNode, node, Comparer))
			{
				// if anchor node is an ancestor of the node we need to add
				// all node names from anchor node till node to XPath
				var nodes = BuildChildNodePath(node, anchorNode);

				foreach (var n in nodes)
				{
					xpathSettings.AddNode(n);
				}
			}
			else if (NodeHelper.IsAncestorOf(node, anchorNode, Comparer))
			{
				// if node is an ancestor of an anchor node we need to add
				// ancestor axis
				var ancestorAxisNode = CreateAncestorAxisNode(anchorNode, node);

				xpathSettings.AddNode(ancestorAxisNode);
			}
			else if (NodeHelper.IsSiblingOf(node, anchorNode, Comparer))
			{
				// if node and anchor node are siblings
				var siblingAxisNode = CreateSiblingAxisNode(anchorNode, node);

				xpathSettings.AddNode(siblingAxisNode);
			}
			else
			{
				// if the common ancestor exists we can build an ancestor
				// axis for an anchor node
				var ancestor = NodeHelper.FindCommonAncestor(node, anchorNode, Comparer);

				// Unrelated case: climb from the anchor to the common ancestor's child on the
				// anchor side, step sideways to the child on the target side, then descend to the
				// target.
				if (ancestor != null)
				{
					T childOfAncestorFromNode = null;
					T childOfAncestorFromAnchorNode = null;

					foreach (var child in ancestor.ChildNodes)
					{
						if (childOfAncestorFromNode == null &&
						    NodeHelper.IsAncestorOfOrSelf(child, node, Comparer))
						{
							childOfAncestorFromNode = child;
						}

						if (childOfAncestorFromAnchorNode == null &&
						    NodeHelper.IsAncestorOfOrSelf(child, anchorNode, Comparer))
						{
							childOfAncestorFromAnchorNode = child;
						}
					}

					// process anchor if it is not an ancestor of the node
					if (!Comparer.Equals(anchorNode,
						    childOfAncestorFromAnchorNode))
					{
						var ancestorAxisNode = CreateAncestorAxisNode(anchorNode,
							childOfAncestorFromAnchorNode);

						xpathSettings.AddNode(ancestorAxisNode);
					}

					// This step is added always, even when the two children are the same node;
					// then the distance is 0 and the step uses preceding-sibling with position 0.
					var siblingAxisNode = CreateSiblingAxisNode(childOfAncestorFromAnchorNode,
						childOfAncestorFromNode);
					xpathSettings.AddNode(siblingAxisNode);

					if (!Comparer.Equals(node, childOfAncestorFromNode))
					{
						// process node if it is not an ancestor of the anchor node
						var nodes = BuildChildNodePath(node,
							childOfAncestorFromNode);

						foreach (var n in nodes)
						{
							xpathSettings.AddNode(n);
						}
					}
				}
				else
				{
					// the anchor builder should not create an anchor if
					// there is no common ancestor
					xpathSettings = null;
				}
			}

			return xpathSettings;
		}

		private XPathNode CreateSiblingAxisNode(
			T fromNode,
			T toNode)
		{
			// A positive distance means the target comes later among the siblings. For example,
			// from index 1 to index 4 the distance is +3, giving following-sibling position 3.
			var siblingStep = fromNode.DistanceTo(toNode, Comparer);
			var axisName = siblingStep > 0
				? FollowingSiblingAxisName
				: PrecedingSiblingAxisName;

			return CreateAxisNode(axisName, Math.Abs(siblingStep));
		}

		/// <summary>
		/// Yields one child step per level from just below ancestorNode down to node, top first.
		/// XPath positions are 1-based, so index 2 becomes child position 3.
		/// </summary>
		private IEnumerable<XPathNode> BuildChildNodePath(T node,
			T ancestorNode)
		{
			var nodes = node.EnumerateAncestorsAndSelf()
				.TakeWhile(x => !Comparer.Equals(x, ancestorNode)).Reverse();

			foreach (var curNode in nodes)
			{
				var childPosition = curNode.GetIndexInParent(Comparer) + 1;
				var xpathNode = CreateAxisNode(ChildAxisName, childPosition);

				yield return xpathNode;
			}
		}

		private XPathNode CreateAncestorAxisNode(T node, T ancestorNode)
		{
			var levelDifference = GetLevelDifference(node, ancestorNode);

			return CreateAxisNode(AncestorAxisName, levelDifference);
		}

		/// <summary>
		/// Counts steps up to the ancestor: 1 for the parent, 2 for the grandparent. If
		/// ancestorNode is not found, it returns the full depth.
		/// </summary>
		private int GetLevelDifference(
			T node,
			T ancestorNode)
		{
			var positionIndex = 0;

			foreach (var n in node.EnumerateAncestors())
			{
				positionIndex++;

				if (Comparer.Equals(n, ancestorNode))
				{
					break;
				}
			}

			return positionIndex;
		}

		private static XPathNode CreateAxisNode(
			string axisName,
			int positionIndex)
		{
			return CreateAxisNode(axisName, AnyNodeName, positionIndex);
		}

		private static XPathNode CreateAxisNode(
			string axisName,
			string nodeName,
			int positionIndex)
		{
			return new XPathNode
			{
				Name = string.IsNullOrWhiteSpace(axisName)
					? nodeName
					: axisName + AxisNameSeparator + nodeName,
				PositionAttribute =
				{
					Value = positionIndex.ToString(),
					IsEnabled = true
				}
			};
		}
	}
}
