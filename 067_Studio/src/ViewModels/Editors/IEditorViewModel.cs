using System.Reactive;
using ReactiveUI;
using VALVINOR.Logic;

namespace Studio.ViewModels.Editors
{
	/// <summary>What the closing dialog of an editor names: the property, its step and its script.</summary>
	public record EditorClosingInfo(string PropertyName, string StepName, string ScriptName);

	/// <summary>A value editor the project screen opens in its own window (titled with Name, the step and a dirty mark).</summary>
	public interface IEditorViewModel
	{
		string Name { get; }

		AbstractStep? Step { get; }

		/// <summary>The edited value differs from the step's.</summary>
		bool IsDirty { get; }

		bool CanSave { get; }

		/// <summary>Asked when the window closes; output true lets it close.</summary>
		Interaction<IEditorViewModel, bool> ClosingEditorInteraction { get; }

		/// <summary>Output: true saves, false discards, null keeps the editor open.</summary>
		Interaction<EditorClosingInfo, bool?> ClosingEditorDialogInteraction { get; }

		Interaction<Unit, Unit> ForceCloseEditorWindowInteraction { get; }
	}
}
