using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using VALVINOR.Core;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace Studio.ViewModels.Editors
{
	/// <summary>
	/// Edits a list of named argument expressions (ExpressionArguments) on copies until OK writes them into the property.
	/// Import adds the parameters of the script a step runs (its FilePath property).
	/// </summary>
	public class ExpressionArgumentsEditorViewModel : EditorViewModelBase
	{
		private ExpressionArgumentViewModel? _selectedArgument;
		private bool _canUseNonModalWindows;

		public ExpressionArgumentsEditorViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			Arguments = new ObservableCollection<ExpressionArgumentViewModel>((arguments.StepPropertyValue.Value as ExpressionArguments ?? new ExpressionArguments())
				.Select(a => new ExpressionArgumentViewModel(a)));
			Arguments.CollectionChanged += (_, _) => IsDirty = true;
			var canImport = ImportSourcePath() != null;
			TypeIsReadOnly = canImport;

			AddArgument = ReactiveCommand.CreateFromObservable(() =>
			{
				var argument = new ExpressionArgumentViewModel(new ArgumentItem());
				return ShowArgumentEditor.Handle(argument).Do(_ =>
				{
					if (!string.IsNullOrWhiteSpace(argument.Name))
					{
						Arguments.Add(argument);
						SelectedArgument = argument;
					}
				});
			});
			RemoveArgument = ReactiveCommand.Create(() =>
			{
				if (SelectedArgument != null)
					Arguments.Remove(SelectedArgument);
			}, this.WhenAnyValue(x => x.SelectedArgument).Select(a => a != null));
			RemoveAllArguments = ReactiveCommand.Create(() => Arguments.Clear());
			ImportArguments = ReactiveCommand.Create(Import, Observable.Return(canImport));
		}

		public ObservableCollection<ExpressionArgumentViewModel> Arguments { get; }

		public ExpressionArgumentViewModel? SelectedArgument
		{
			get => _selectedArgument;
			set => this.RaiseAndSetIfChanged(ref _selectedArgument, value);
		}

		/// <summary>Shown as a modal dialog (set by a host that shows it so): OK closes it with a true result.</summary>
		public bool IsDialog { get; init; }

		public bool AllowEditingCollection => true;

		public bool ShowType => true;

		public bool TypeIsReadOnly { get; }

		public bool ShowDescription => true;

		public bool ShowIsRequired => true;

		public bool CanUseNonModalWindows
		{
			get => _canUseNonModalWindows;
			set => this.RaiseAndSetIfChanged(ref _canUseNonModalWindows, value);
		}

		public ReactiveCommand<Unit, Unit> AddArgument { get; }

		public ReactiveCommand<Unit, Unit> RemoveArgument { get; }

		public ReactiveCommand<Unit, Unit> RemoveAllArguments { get; }

		public ReactiveCommand<Unit, Unit> ImportArguments { get; }

		public Interaction<ExpressionArgumentViewModel, Unit> ShowArgumentEditor { get; } = new();

		protected override object? GetEditedValue() => new ExpressionArguments(Arguments.Select(a => a.ToArgumentItem()));

		/// <summary>The script file the step runs (its FilePath property, relative to the open script's folder).</summary>
		private string? ImportSourcePath()
		{
			var path = Step?.PropertyValues.FirstOrDefault(v => v.PropertyName == "FilePath")?.Value as string;
			if (string.IsNullOrWhiteSpace(path))
				return null;
			var folder = ScriptDocument != null ? Path.GetDirectoryName(ScriptDocument.FilePath) : null;
			return folder != null ? Path.GetFullPath(path, folder) : path;
		}

		private void Import()
		{
			var path = ImportSourcePath()!;
			foreach (var parameter in new FileSaver(path).ReadParametersFromFile(path))
			{
				if (Arguments.Any(a => a.Name == parameter.Name))
					continue;
				Arguments.Add(new ExpressionArgumentViewModel(new ArgumentItem
				{
					ArgumentName = parameter.Name,
					Type = parameter.TypeRepresentation,
					Description = parameter.Description,
					Expression = parameter.DefaultValueExpression
				}));
			}
		}
	}

	/// <summary>A row of the arguments editor: a copy of one ArgumentItem (Value is its expression).</summary>
	public class ExpressionArgumentViewModel : ReactiveObject
	{
		private string? _name;
		private string? _type;
		private string? _value;
		private string? _description;
		private bool _isRequired;

		public ExpressionArgumentViewModel(ArgumentItem item)
		{
			_name = item.ArgumentName;
			_type = item.Type;
			_value = item.Expression;
			_description = item.Description;
			_isRequired = item.IsRequired;
		}

		public string? Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

		public string? Type { get => _type; set => this.RaiseAndSetIfChanged(ref _type, value); }

		public string? Value { get => _value; set => this.RaiseAndSetIfChanged(ref _value, value); }

		public string? Description { get => _description; set => this.RaiseAndSetIfChanged(ref _description, value); }

		public bool IsRequired { get => _isRequired; set => this.RaiseAndSetIfChanged(ref _isRequired, value); }

		public ArgumentItem ToArgumentItem() => new() { ArgumentName = Name, Type = Type, Expression = Value, Description = Description, IsRequired = IsRequired };
	}
}
