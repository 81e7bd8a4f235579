using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools.AdvancedSearch;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>A step of the quick step search (the view's filter fills PropertyName / IdLookup with what matched).</summary>
	public class StepSearchData
	{
		public StepSearchData(AbstractStep step) => Step = step;

		public AbstractStep Step { get; }

		public string? PropertyName { get; set; }

		public bool IdLookup { get; set; }

		public override string ToString() => $"{Step.GlobalIndex}. {Step.Title}";
	}

	/// <summary>Searching: the quick step search of the active script and the advanced search with its result panel.</summary>
	public partial class ProjectScreenViewModel
	{
		public ObservableCollection<StepSearchData> StepList { get; } = new();

		public SearchResultViewModel SearchResultViewModel { get; private set; } = null!;

		public ReactiveCommand<Unit, Unit> Search { get; private set; } = null!;

		/// <summary>Input: the picked StepSearchData.</summary>
		public ReactiveCommand<object, Unit> NavigateToStepFromSearchCommand { get; private set; } = null!;

		/// <summary>Output: whether the search was started.</summary>
		public Interaction<AdvancedSearchViewModel, bool> ShowSearchDialog { get; } = new();

		private void InitializeSearch()
		{
			SearchResultViewModel = new SearchResultViewModel(this);
			Search = ReactiveCommand.CreateFromObservable(() =>
			{
				var search = new AdvancedSearchViewModel();
				return ShowSearchDialog.Handle(search)
					.Where(started => started)
					.Do(_ => SearchResultViewModel.Show(search))
					.SelectMany(_ => SetActivePanelResult.Handle(Unit.Default))
					.DefaultIfEmpty(Unit.Default);
			});
			NavigateToStepFromSearchCommand = ReactiveCommand.Create<object>(item =>
			{
				if (item is StepSearchData data && ActiveDocument is { } document)
					document.NavigatedStep = data.Step;
			});

			this.WhenAnyValue(x => x.ActiveDocument).Subscribe(document =>
			{
				StepList.Clear();
				foreach (var step in document?.AllSteps() ?? Enumerable.Empty<AbstractStep>())
					StepList.Add(new StepSearchData(step));
			});
		}
	}
}
