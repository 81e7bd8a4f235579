using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using ReactiveUI;
using VALVINOR.Collections;
using VALVINOR.Core;

namespace Studio.ViewModels.Editors
{
	/// <summary>Builds a dictionary property: rows of key (ArgumentName) and value expression, on copies until OK.</summary>
	public class DictionaryCreatorViewModel : EditorViewModelBase
	{
		public DictionaryCreatorViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			var stored = arguments.StepPropertyValue.Value as DictionarySettings;
			Items = new ObservableCollection<ArgumentItem>((stored?.Items ?? Enumerable.Empty<ArgumentItem>())
				.Select(i => new ArgumentItem { ArgumentName = i.ArgumentName, Expression = i.Expression, Type = i.Type, Description = i.Description, IsRequired = i.IsRequired }));
			Items.CollectionChanged += (_, _) => IsDirty = true;
			AddColumnCommand = ReactiveCommand.Create(() => Items.Add(new ArgumentItem()));
			ClearAllCommand = ReactiveCommand.Create(() => Items.Clear());
		}

		public ObservableCollection<ArgumentItem> Items { get; }

		public ReactiveCommand<Unit, Unit> AddColumnCommand { get; }

		public ReactiveCommand<Unit, Unit> ClearAllCommand { get; }

		protected override object? GetEditedValue() => new DictionarySettings { Items = new ObservableCollection<ArgumentItem>(Items) };
	}
}
