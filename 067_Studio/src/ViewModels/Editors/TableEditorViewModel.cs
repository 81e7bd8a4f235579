using System.Data;
using ReactiveUI;
using VALVINOR.Collections;

namespace Studio.ViewModels.Editors
{
	/// <summary>Edits a DataTable (or DataTableSettings) property: the view edits a copy of the stored table and hands every table it holds back here.</summary>
	public class TableEditorViewModel : EditorViewModelBase
	{
		private bool _isTableChanged;

		public TableEditorViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			var stored = arguments.StepPropertyValue.Value as DataTable ?? (arguments.StepPropertyValue.Value as DataTableSettings)?.Table;
			InitialDataTable = stored?.Copy() ?? new DataTable();
			DataTableSettings = new DataTableSettings { Table = InitialDataTable };
		}

		public DataTable InitialDataTable { get; }

		public DataTableSettings DataTableSettings { get; }

		public bool IsTableChanged
		{
			get => _isTableChanged;
			set
			{
				this.RaiseAndSetIfChanged(ref _isTableChanged, value);
				IsDirty = value;
			}
		}

		/// <summary>The table itself for a DataTable property, else the settings holding it.</summary>
		protected override object? GetEditedValue() => StepPropertyValue.Property?.Type == typeof(DataTable) ? DataTableSettings.Table : DataTableSettings;
	}
}
