using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReactiveUI;

namespace Studio.ViewModels.ProjectScreen.Tools
{
	/// <summary>Shows a runtime value (a variable, a watch result) as a tree of its public properties, fields and items.</summary>
	public class ObjectExplorerViewModel : ReactiveObject
	{
		public ObjectExplorerViewModel(object? value)
		{
			Nodes = new[] { new ObjectNodeViewModel(value?.GetType().Name ?? "null", value) };
		}

		public IReadOnlyList<ObjectNodeViewModel> Nodes { get; }
	}

	/// <summary>One member of an explored value; its own members are read when first asked for.</summary>
	public class ObjectNodeViewModel
	{
		private const int MaxItems = 1000;
		private readonly object? _value;
		private IReadOnlyList<ObjectNodeViewModel>? _children;

		public ObjectNodeViewModel(string name, object? value)
		{
			Name = name;
			_value = value;
			TypeName = value?.GetType().Name ?? string.Empty;
			Value = value?.ToString() ?? "null";
		}

		public string Name { get; }

		public string TypeName { get; }

		public string Value { get; }

		public IReadOnlyList<ObjectNodeViewModel> Children => _children ??= ReadChildren();

		private IReadOnlyList<ObjectNodeViewModel> ReadChildren()
		{
			var type = _value?.GetType();
			if (_value == null || type!.IsPrimitive || type.IsEnum || _value is string or decimal or DateTime or TimeSpan or Guid)
				return Array.Empty<ObjectNodeViewModel>();

			var children = new List<ObjectNodeViewModel>();
			if (_value is IEnumerable items)
				children.AddRange(items.Cast<object?>().Take(MaxItems).Select((item, i) => new ObjectNodeViewModel($"[{i}]", item)));
			foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
				children.Add(new ObjectNodeViewModel(property.Name, Read(() => property.GetValue(_value))));
			foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				children.Add(new ObjectNodeViewModel(field.Name, Read(() => field.GetValue(_value))));
			return children;
		}

		/// <summary>A getter that throws shows its exception as the member's value.</summary>
		private static object? Read(Func<object?> getter)
		{
			try
			{
				return getter();
			}
			catch (TargetInvocationException ex)
			{
				return ex.InnerException ?? ex;
			}
		}
	}
}
