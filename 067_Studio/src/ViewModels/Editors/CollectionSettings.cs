using System.Collections.ObjectModel;
using System.Data;
using VALVINOR.Core;

namespace VALVINOR.Collections
{
	/// <summary>The value of a DataTable property built in the table editor.</summary>
	public class DataTableSettings
	{
		public DataTable? Table { get; set; }
	}

	/// <summary>The value of a dictionary property built in the dictionary creator: one key (ArgumentName) and value expression a row.</summary>
	public class DictionarySettings
	{
		public ObservableCollection<ArgumentItem> Items { get; set; } = new();
	}
}
