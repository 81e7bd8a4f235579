using System.Reactive;
using Activities.BaseCollections.DataTable.Logic;
using ReactiveUI;

namespace Studio.ViewModels.Editors.FilterDataTable
{
	/// <summary>One condition row of the filter editor; DeleteItem takes it out of its editor.</summary>
	public class FilterDataTableItemViewModel : ReactiveObject
	{
		public FilterDataTableItemViewModel(FilterDataTableViewModel owner, FilteringCondition condition)
		{
			Condition = condition;
			condition.PropertyChanged += (_, _) => owner.MarkDirty();
			DeleteItem = ReactiveCommand.Create(() => owner.Remove(this));
		}

		public FilteringCondition Condition { get; }

		public ReactiveCommand<Unit, Unit> DeleteItem { get; }
	}
}
