using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;
using Studio.Settings;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.ViewModels.ProjectScreen.Tools.ExcelRangeSelector
{
	/// <summary>
	/// Picks a cell or a range of a workbook sheet for an Excel cell/range property: starts from the property's value
	/// and the last opened workbook; OK writes the picked range into the property as a string literal.
	/// </summary>
	public class ExcelRangeSelectorWindowViewModel : ReactiveObject
	{
		private string _filePath;
		private string _range;
		private string _sheetName = string.Empty;

		public ExcelRangeSelectorWindowViewModel(StepPropertyValueEditorViewModel editor)
		{
			_range = (editor.StepPropertyValue.ValueRepresentation ?? string.Empty).Trim().Trim('"');
			_filePath = Locator.Current.GetService<IApplicationSettings>()?.LastOpenedExcelFilePath ?? string.Empty;

			RangeSelectedCommand = ReactiveCommand.Create<string>(range => Range = range);
			SheetSelectedCommand = ReactiveCommand.Create<string>(sheet => SheetName = sheet);
			OpenFileCommand = ReactiveCommand.CreateFromObservable(() => OpenFileInteraction.Handle(Unit.Default)
				.Do(path =>
				{
					if (!string.IsNullOrEmpty(path))
						FilePath = path;
				})
				.Select(_ => Unit.Default));
			CloseCommand = ReactiveCommand.CreateFromObservable(() => CloseInteraction.Handle(Unit.Default));
			OkCommand = ReactiveCommand.CreateFromObservable(() =>
			{
				var literal = "\"" + Range + "\"";
				editor.ScriptDocument.Change(() => editor.StepPropertyValue.ValueRepresentation = literal);
				return CloseInteraction.Handle(Unit.Default);
			}, this.WhenAnyValue(x => x.Range).Select(range => !string.IsNullOrEmpty(range)));
		}

		public bool IsSingleCell { get; init; }

		public string FilePath { get => _filePath; set => this.RaiseAndSetIfChanged(ref _filePath, value); }

		public string Range { get => _range; private set => this.RaiseAndSetIfChanged(ref _range, value); }

		public string SheetName { get => _sheetName; set => this.RaiseAndSetIfChanged(ref _sheetName, value); }

		public ReactiveCommand<string, Unit> RangeSelectedCommand { get; }

		public ReactiveCommand<string, Unit> SheetSelectedCommand { get; }

		public ReactiveCommand<Unit, Unit> OpenFileCommand { get; }

		public ReactiveCommand<Unit, Unit> CloseCommand { get; }

		public ReactiveCommand<Unit, Unit> OkCommand { get; }

		/// <summary>Output: the chosen workbook, empty when cancelled.</summary>
		public Interaction<Unit, string> OpenFileInteraction { get; } = new();

		public Interaction<Unit, Unit> CloseInteraction { get; } = new();
	}
}
