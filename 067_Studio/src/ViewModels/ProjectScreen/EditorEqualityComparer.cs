using System;
using System.Collections.Generic;
using Studio.ViewModels.Editors;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Two editors are the same when they edit the same property of the same step (one window per property).</summary>
	public sealed class EditorEqualityComparer : IEqualityComparer<IEditorViewModel?>
	{
		public static EditorEqualityComparer Instance { get; } = new();

		public bool Equals(IEditorViewModel? x, IEditorViewModel? y) =>
			ReferenceEquals(x, y) || (x != null && y != null && ReferenceEquals(x.Step, y.Step) && x.Name == y.Name);

		public int GetHashCode(IEditorViewModel? obj) => obj == null ? 0 : HashCode.Combine(obj.Step, obj.Name);
	}
}
