using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace UI.Controls.TreeListView
{

	/// <summary>
	/// Represents a dynamic data collection that provides advanced notifications when items get added, removed, or when the whole list is refreshed.
	/// The ObservableCollection does not implement RemoveRange() and InsertRange() since only adding one a time is the only supported way, but those methods are very useful,
	/// this class implements those methods and gives more control.
	/// </summary>
	public class ObservableCollectionAdv<T> : ObservableCollection<T>
	{
		public void RemoveRange(int index, int count)
		{
			// Throws if called from a CollectionChanged handler while more than one handler is
			// attached.
			this.CheckReentrancy();
			(this.Items as List<T>).RemoveRange(index, count);
			OnReset();
		}

		public void InsertRange(int index, IEnumerable<T> collection)
		{
			this.CheckReentrancy();
			(this.Items as List<T>).InsertRange(index, collection);
			OnReset();
		}

		private void OnReset()
		{
			// "Count" and "Item[]" are the property names that bindings watch for count and
			// indexer changes.
			OnPropertyChanged("Count");
			OnPropertyChanged("Item[]");
			// A range change has no single index to report, so bound views get a Reset and re-read
			// the whole list.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		private void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
