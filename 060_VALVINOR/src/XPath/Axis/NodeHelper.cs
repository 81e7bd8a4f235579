/*
 * Extension methods that walk a node tree through parent links and child lists, comparing nodes
 * only through the supplied equality comparer. Ancestor walks are lazy and stop at the root, where
 * ParentNode is null.
 */
using System.Collections.Generic;

namespace VALVINOR.XPath.Axis
{
	internal static class NodeHelper
	{
		internal static IEnumerable<T> EnumerateAncestors<T>(this T node)
			where T : class, INode<T>
		{
			var currentNode = node.ParentNode;

			while (currentNode != null)
			{
				yield return currentNode;
				currentNode = currentNode.ParentNode;
			}
		}

		internal static IEnumerable<T> EnumerateAncestorsAndSelf<T>(this T node)
			where T : class, INode<T>
		{
			var currentNode = node;

			while (currentNode != null)
			{
				yield return currentNode;
				currentNode = currentNode.ParentNode;
			}
		}

		/// <summary>
		/// Returns the nearest ancestor-or-self of node that also lies in otherNode's
		/// ancestor-or-self chain; for siblings A and B under P, A fails against B and P, then P
		/// matches P. Cost grows with the product of both depths, and disjoint trees give null.
		/// </summary>
		internal static T FindCommonAncestor<T>(
			this T node,
			T otherNode,
			IEqualityComparer<T> comparer)
			where T : class, INode<T>
		{
			foreach (var ancestor in node.EnumerateAncestorsAndSelf())
			{
				foreach (var otherAncestor in otherNode.EnumerateAncestorsAndSelf())
				{
					if (comparer.Equals(ancestor, otherAncestor))
					{
						return ancestor;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the zero-based position among the parent's children, or -1 for a root or for a
		/// node the parent's list does not contain.
		/// </summary>
		internal static int GetIndexInParent<T>(
			this T node,
			IEqualityComparer<T> comparer)
			where T : class, INode<T>
		{
			var siblings = node.ParentNode?.ChildNodes;

			if (siblings != null)
			{
				for (var i = 0; i < siblings.Count; i++)
				{
					if (comparer.Equals(node, siblings[i]))
					{
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Strict check: a node is not its own ancestor, because the walk starts at otherNode's
		/// parent.
		/// </summary>
		internal static bool IsAncestorOf<T>(
			this T node,
			T otherNode,
			IEqualityComparer<T> comparer)
			where T : class, INode<T>
		{
			foreach (var ancestor in otherNode.EnumerateAncestors())
			{
				if (comparer.Equals(ancestor, node))
				{
					return true;
				}
			}

			return false;
		}

		internal static bool IsAncestorOfOrSelf<T>(
			this T node,
			T otherNode,
			IEqualityComparer<T> comparer)
			where T : class, INode<T>
		{
			return comparer.Equals(node, otherNode) ||
				node.IsAncestorOf(otherNode, comparer);
		}

		/// <summary>
		/// Any two nodes with the same parent count, including a node compared with itself; roots
		/// are never siblings.
		/// </summary>
		internal static bool IsSiblingOf<T>(
			this T node,
			T otherNode,
			IEqualityComparer<T> comparer)
			where T : class, INode<T>
		{
			var parent = node.ParentNode;

			if (parent != null)
			{
				var otherParent = otherNode.ParentNode;

				if (otherParent != null)
				{
					return comparer.Equals(parent, otherParent);
				}
			}

			return false;
		}

		/// <summary>
		/// Signed offset within the shared parent's children, positive when to comes later;
		/// children [X, from, Y, to] give 3 - 1 = 2. from must have a parent. The else-if keeps one
		/// child from filling both indexes.
		/// </summary>
		internal static int DistanceTo<T>(
			this T from,
			T to,
			IEqualityComparer<T> comparer)
			where T : class, INode<T>
		{
			if (comparer.Equals(from, to))
			{
				return 0;
			}

			var siblings = from.ParentNode.ChildNodes;
			var fromIndex = -1;
			var toIndex = -1;

			for (var i = 0; i < siblings.Count && (fromIndex == -1 || toIndex == -1); i++)
			{
				var sibling = siblings[i];

				if (fromIndex == -1 && comparer.Equals(sibling, from))
				{
					fromIndex = i;
				}
				else if (toIndex == -1 && comparer.Equals(sibling, to))
				{
					toIndex = i;
				}
			}

			return toIndex - fromIndex;
		}
	}
}
