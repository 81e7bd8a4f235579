using ReactiveUI;

namespace Studio.ViewModels.Editors
{
	/// <summary>Edits a step id property as plain text.</summary>
	public class IdEditorViewModel : EditorViewModelBase
	{
		private readonly string? _initial;
		private string? _input;

		public IdEditorViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			_initial = _input = arguments.StepPropertyValue.Value?.ToString();
		}

		public string? Input
		{
			get => _input;
			set
			{
				this.RaiseAndSetIfChanged(ref _input, value);
				IsDirty = _input != _initial;
			}
		}

		protected override object? GetEditedValue() => Input;
	}
}
