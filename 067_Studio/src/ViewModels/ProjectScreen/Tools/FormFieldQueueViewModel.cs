using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.Editors;
using VALVINOR.Master.FormModels;

namespace Studio.ViewModels.ProjectScreen.Tools
{
	/// <summary>Edits the form fields (id and value) of a FormFieldModel property; ids must be unique to save.</summary>
	public class FormFieldQueueViewModel : EditorViewModelBase
	{
		private FormFieldParameterViewModel? _selectedParameter;

		public FormFieldQueueViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			var stored = arguments.StepPropertyValue.Value as FormFieldModel;
			foreach (var variable in stored?.CollectionOfVariables ?? new())
				Add(new FormFieldParameterViewModel { Id = variable.Id, Value = variable.Value?.ToString() });
			Parameters.CollectionChanged += (_, _) => OnChanged();
			AddParameterCommand = ReactiveCommand.Create(() => Add(new FormFieldParameterViewModel()));
			RemoveAllParametersCommand = ReactiveCommand.Create(() => Parameters.Clear());
			RemoveSelectedParameterCommand = ReactiveCommand.Create(() =>
			{
				Parameters.Remove(SelectedParameter!);
			}, this.WhenAnyValue(x => x.SelectedParameter).Select(p => p != null));
			UpdateDuplicates();
		}

		public ObservableCollection<FormFieldParameterViewModel> Parameters { get; } = new();

		public FormFieldParameterViewModel? SelectedParameter
		{
			get => _selectedParameter;
			set => this.RaiseAndSetIfChanged(ref _selectedParameter, value);
		}

		/// <summary>Ids that stand more than once.</summary>
		public ObservableCollection<string> DuplicatedKeys { get; } = new();

		public ReactiveCommand<Unit, Unit> AddParameterCommand { get; }

		public ReactiveCommand<Unit, Unit> RemoveAllParametersCommand { get; }

		public ReactiveCommand<Unit, Unit> RemoveSelectedParameterCommand { get; }

		protected override object? GetEditedValue() => new FormFieldModel
		{
			CollectionOfVariables = Parameters.Select(p => new FormFieldVariable { Id = p.Id, Value = p.Value }).ToList()
		};

		private void Add(FormFieldParameterViewModel parameter)
		{
			parameter.PropertyChanged += (_, _) => OnChanged();
			Parameters.Add(parameter);
		}

		private void OnChanged()
		{
			IsDirty = true;
			UpdateDuplicates();
		}

		private void UpdateDuplicates()
		{
			DuplicatedKeys.Clear();
			foreach (var key in Parameters.Where(p => !string.IsNullOrEmpty(p.Id)).GroupBy(p => p.Id).Where(g => g.Count() > 1).Select(g => g.Key!))
				DuplicatedKeys.Add(key);
			CanAccept.OnNext(DuplicatedKeys.Count == 0);
		}
	}

	public class FormFieldParameterViewModel : ReactiveObject
	{
		private string? _id;
		private string? _value;

		public string? Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

		public string? Value { get => _value; set => this.RaiseAndSetIfChanged(ref _value, value); }
	}
}
