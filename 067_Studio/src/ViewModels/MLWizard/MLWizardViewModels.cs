using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Activities.CSV;
using Activities.ML.Models;
using ReactiveUI;
using Studio.ViewModels.Editors;

namespace Studio.ViewModels.MLWizard
{
	/// <summary>The ML training wizard: page 1 picks the CSV and its delimiter, page 2 the used columns and the label.</summary>
	public class TeachMLWizardViewModel : EditorViewModelBase
	{
		public TeachMLWizardViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			InputModel = arguments.StepPropertyValue.Value as TeachMLInputModel ?? new TeachMLInputModel();
			CsvSelection = new CsvSelectionViewModel
			{
				FilePath = InputModel.TrainingDataFilePath,
				Delimiter = CsvHelper.ConvertDelimiter(InputModel.CsvDelimeter)
			};
			ColumnSelection = new ColumnSelectionViewModel(InputModel.ColumnDescriptions.Select(c =>
				new ColumnDescription { Name = c.Name, IsUsed = c.IsUsed, IsLabel = c.IsLabel }));
			this.WhenAnyValue(x => x.CsvSelection.FilePath, x => x.CsvSelection.Delimiter, x => x.ColumnSelection.IsChanged,
					(path, delimiter, changed) => changed || path != InputModel.TrainingDataFilePath || CsvHelper.ConvertDelimiter(delimiter) != InputModel.CsvDelimeter)
				.Subscribe(dirty => IsDirty = dirty);
		}

		public TeachMLInputModel InputModel { get; }

		public CsvSelectionViewModel CsvSelection { get; }

		public ColumnSelectionViewModel ColumnSelection { get; }

		protected override object? GetEditedValue() => new TeachMLInputModel
		{
			TrainingDataFilePath = CsvSelection.FilePath,
			CsvDelimeter = CsvHelper.ConvertDelimiter(CsvSelection.Delimiter),
			ColumnDescriptions = ColumnSelection.ColumnDescriptions.ToList()
		};
	}

	public class CsvSelectionViewModel : ReactiveObject
	{
		private string? _filePath;
		private TypeDelimiter _delimiter;

		public string? FilePath
		{
			get => _filePath;
			set => this.RaiseAndSetIfChanged(ref _filePath, value);
		}

		public TypeDelimiter Delimiter
		{
			get => _delimiter;
			set => this.RaiseAndSetIfChanged(ref _delimiter, value);
		}
	}

	public class ColumnSelectionViewModel : ReactiveObject
	{
		private bool _isChanged;

		public ColumnSelectionViewModel(IEnumerable<ColumnDescription> columns) => ColumnDescriptions = new(columns);

		public ObservableCollection<ColumnDescription> ColumnDescriptions { get; }

		public bool IsChanged
		{
			get => _isChanged;
			set => this.RaiseAndSetIfChanged(ref _isChanged, value);
		}

		/// <summary>Reads the header line of the CSV: every column is used, the last one is the label.</summary>
		public void LoadCsv(string filePath, char delimiter)
		{
			using var reader = new StreamReader(filePath);
			var header = reader.ReadLine() ?? throw new InvalidDataException(filePath);
			var names = header.Split(delimiter).Select(n => n.Trim().Trim('"')).ToList();
			ColumnDescriptions.Clear();
			for (var i = 0; i < names.Count; i++)
				ColumnDescriptions.Add(new ColumnDescription { Name = names[i], IsUsed = true, IsLabel = i == names.Count - 1 });
			IsChanged = true;
		}
	}
}
