using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using Activities.BaseCollections.DataTable.Logic;
using Activities.BaseCollections.DataTable.Logic.Enums;
using ReactiveUI;

namespace Studio.ViewModels.Editors.FilterDataTable
{
	/// <summary>Edits a DataTable filter (FilteringSettings): its mode and its conditions, on copies until OK.</summary>
	public class FilterDataTableViewModel : EditorViewModelBase
	{
		private FilteringMode _filteringMode;

		public FilterDataTableViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			var stored = arguments.StepPropertyValue.Value as FilteringSettings;
			_filteringMode = stored?.FilteringMode ?? FilteringMode.Including;
			foreach (var condition in stored?.Conditions ?? Enumerable.Empty<FilteringCondition>())
				Items.Add(new FilterDataTableItemViewModel(this, new FilteringCondition
				{
					ColumnName = condition.ColumnName,
					Operator = condition.Operator,
					Expression = condition.Expression
				}));
			AddNew = ReactiveCommand.Create(() =>
			{
				Items.Add(new FilterDataTableItemViewModel(this, new FilteringCondition()));
				IsDirty = true;
			});
			ClearAll = ReactiveCommand.Create(() =>
			{
				Items.Clear();
				IsDirty = true;
			});
		}

		public FilteringMode FilteringMode
		{
			get => _filteringMode;
			set
			{
				if (_filteringMode == value)
					return;
				this.RaiseAndSetIfChanged(ref _filteringMode, value);
				IsDirty = true;
			}
		}

		public ObservableCollection<FilterDataTableItemViewModel> Items { get; } = new();

		public ReactiveCommand<Unit, Unit> AddNew { get; }

		public ReactiveCommand<Unit, Unit> ClearAll { get; }

		internal void Remove(FilterDataTableItemViewModel item)
		{
			Items.Remove(item);
			IsDirty = true;
		}

		internal void MarkDirty() => IsDirty = true;

		protected override object? GetEditedValue() => new FilteringSettings
		{
			FilteringMode = FilteringMode,
			Conditions = Items.Select(i => i.Condition).ToList()
		};
	}
}
