using System.Collections.Generic;
using System.Linq;
using Studio.Assistive.Variables.Items;
using Studio.Assistive.Variables.Items.Impl;
using VALVINOR.Engine;

// The tree of a step's context variables the expression editor's variables panel shows.
namespace Studio.Assistive.Variables
{
	public enum VariableTreeItemType
	{
		Folder,
		Element,
	}

	public class VariableTree
	{
		private VariableTree(IReadOnlyList<AbstractVariableTreeItem> items) => Items = items;

		public IReadOnlyList<AbstractVariableTreeItem> Items { get; }

		/// <summary>The context's variables, grouped in one folder per scope when groupByScope (nearest scope first).</summary>
		public static VariableTree CreateFromContext(Context context, bool groupByScope)
		{
			var elements = context.Select(v => (variable: v, element: (AbstractVariableTreeItem)new VariableElement(v.Name)));
			return new VariableTree(groupByScope
				? elements.GroupBy(e => (e.variable.ScopeLevel, e.variable.ScopeName))
					.OrderByDescending(g => g.Key.ScopeLevel)
					.Select(g => (AbstractVariableTreeItem)new VariableFolder(g.Key.ScopeName ?? string.Empty, g.Select(e => e.element).ToList()))
					.ToList()
				: elements.Select(e => e.element).ToList());
		}
	}
}

namespace Studio.Assistive.Variables.Items
{
	public abstract class AbstractVariableTreeItem
	{
		protected AbstractVariableTreeItem(string name) => Name = name;

		public string Name { get; }

		public abstract VariableTreeItemType ItemType { get; }
	}
}

namespace Studio.Assistive.Variables.Items.Impl
{
	public class VariableFolder : AbstractVariableTreeItem
	{
		public VariableFolder(string name, IReadOnlyList<AbstractVariableTreeItem> items) : base(name) => Items = items;

		public IReadOnlyList<AbstractVariableTreeItem> Items { get; }

		public override VariableTreeItemType ItemType => VariableTreeItemType.Folder;
	}

	/// <summary>A variable; SettableValue is what a double click or a drag inserts into an expression (its name).</summary>
	public class VariableElement : AbstractVariableTreeItem
	{
		public VariableElement(string name) : base(name)
		{
		}

		public string SettableValue => Name;

		public override VariableTreeItemType ItemType => VariableTreeItemType.Element;
	}
}
