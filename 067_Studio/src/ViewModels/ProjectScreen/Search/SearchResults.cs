using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Text.RegularExpressions;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.AdvancedSearch;
using VALVINOR.Logic;
using VALVINOR.Logic.Params;

namespace Studio.ViewModels.ProjectScreen.Search.Result
{
	public enum ResultKind
	{
		Step,
		Parameter,
	}

	/// <summary>A place where the searched text was found; NavigateTo shows it.</summary>
	public interface ISearchResult
	{
		ResultKind Kind { get; }

		string ScriptName { get; }

		/// <summary>What matched (the step title and property, or the parameter name).</summary>
		string Text { get; }

		void NavigateTo();
	}

	public record StepSearchResult(AbstractStep Step, string? PropertyName, ScriptDocumentViewModel Document, ProjectScreenViewModel Screen) : ISearchResult
	{
		public ResultKind Kind => ResultKind.Step;

		public string ScriptName => Document.Name;

		public string Text => PropertyName == null ? $"{Step.GlobalIndex}. {Step.Title}" : $"{Step.GlobalIndex}. {Step.Title}: {PropertyName}";

		public void NavigateTo()
		{
			Screen.ActiveDocument = Document;
			Document.NavigatedStep = Step;
		}
	}

	public record ParameterSearchResult(string Name, ScriptDocumentViewModel Document, ProjectScreenViewModel Screen) : ISearchResult
	{
		public ResultKind Kind => ResultKind.Parameter;

		public string ScriptName => Document.Name;

		public string Text => Name;

		public void NavigateTo() => Screen.ActiveDocument = Document;
	}
}

namespace Studio.ViewModels.ProjectScreen.Panels
{
	using Studio.ViewModels.ProjectScreen.Search.Result;

	/// <summary>The results of the last advanced search, grouped by kind; UpdateSearch runs it again.</summary>
	public class SearchResultViewModel : ReactiveObject
	{
		private readonly ProjectScreenViewModel _screen;
		private AdvancedSearchViewModel? _lastSearch;
		private IReadOnlyList<IGrouping<ResultKind, ISearchResult>> _grouping = Array.Empty<IGrouping<ResultKind, ISearchResult>>();
		private string _searchText = string.Empty;

		public SearchResultViewModel(ProjectScreenViewModel screen)
		{
			_screen = screen;
			UpdateSearch = ReactiveCommand.Create(() => { if (_lastSearch != null) Show(_lastSearch); });
		}

		public string ContentId => "SearchResultPanel";

		public IReadOnlyList<IGrouping<ResultKind, ISearchResult>> Grouping
		{
			get => _grouping;
			private set => this.RaiseAndSetIfChanged(ref _grouping, value);
		}

		public string SearchText
		{
			get => _searchText;
			private set => this.RaiseAndSetIfChanged(ref _searchText, value);
		}

		public int ResultsFound => Grouping.Sum(g => g.Count());

		public ReactiveCommand<Unit, Unit> UpdateSearch { get; }

		public void Show(AdvancedSearchViewModel search)
		{
			_lastSearch = search;
			SearchText = search.TextSearch;
			Grouping = search.Search(_screen).GroupBy(r => r.Kind).ToList();
			this.RaisePropertyChanged(nameof(ResultsFound));
		}
	}
}

namespace Studio.ViewModels.ProjectScreen.Tools.AdvancedSearch
{
	using Studio.ViewModels.ProjectScreen.Search.Result;

	public enum SearchArea
	{
		ActiveScript,
		OpenScripts,
	}

	/// <summary>
	/// The advanced search dialog: a text (or regex, optionally ignoring case) looked for in the steps (ids, titles,
	/// property expressions) and/or the script parameters, of the active script or of all open ones.
	/// </summary>
	public class AdvancedSearchViewModel : ReactiveObject
	{
		private string _textSearch = string.Empty;
		private bool _isRegex;
		private bool _ignoreCase = true;
		private bool _isSearchInSteps = true;
		private bool _isSearchInParametrs;
		private SearchArea _stepSearchArea = SearchArea.OpenScripts;
		private SearchArea _parameterSearchArea = SearchArea.OpenScripts;

		public AdvancedSearchViewModel()
		{
			StartSearch = ReactiveCommand.Create(() => { }, this.WhenAnyValue(x => x.TextSearch, text => !string.IsNullOrEmpty(text)));
		}

		public IReadOnlyList<SearchArea> SearchAreas { get; } = Enum.GetValues<SearchArea>();

		public string TextSearch { get => _textSearch; set => this.RaiseAndSetIfChanged(ref _textSearch, value); }

		public bool IsRegex { get => _isRegex; set => this.RaiseAndSetIfChanged(ref _isRegex, value); }

		public bool IgnoreCase { get => _ignoreCase; set => this.RaiseAndSetIfChanged(ref _ignoreCase, value); }

		public bool IsSearchInSteps { get => _isSearchInSteps; set => this.RaiseAndSetIfChanged(ref _isSearchInSteps, value); }

		public bool IsSearchInParametrs { get => _isSearchInParametrs; set => this.RaiseAndSetIfChanged(ref _isSearchInParametrs, value); }

		public SearchArea StepSearchArea { get => _stepSearchArea; set => this.RaiseAndSetIfChanged(ref _stepSearchArea, value); }

		public SearchArea ParameterSearchArea { get => _parameterSearchArea; set => this.RaiseAndSetIfChanged(ref _parameterSearchArea, value); }

		public ReactiveCommand<Unit, Unit> StartSearch { get; }

		public bool IsMatch(string? text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			return IsRegex
				? Regex.IsMatch(text, TextSearch, IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None)
				: text.Contains(TextSearch, IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
		}

		public IEnumerable<ISearchResult> Search(ProjectScreenViewModel screen)
		{
			IEnumerable<ScriptDocumentViewModel> Documents(SearchArea area) => area == SearchArea.ActiveScript
				? screen.ActiveDocument is { } active ? new[] { active } : Enumerable.Empty<ScriptDocumentViewModel>()
				: screen.ScriptDocuments;

			if (IsSearchInSteps)
				foreach (var document in Documents(StepSearchArea))
					foreach (var step in document.AllSteps())
					{
						if (IsMatch(step.Id) || IsMatch(step.Title))
							yield return new StepSearchResult(step, null, document, screen);
						foreach (var property in step.PropertyValues.Where(p => IsMatch(p.Expression)))
							yield return new StepSearchResult(step, property.Property.ScreenName, document, screen);
					}

			if (IsSearchInParametrs)
				foreach (var document in Documents(ParameterSearchArea))
					foreach (var parameter in document.Script.Params.Where(p => IsMatch(p.Name)))
						yield return new ParameterSearchResult(parameter.Name, document, screen);
		}
	}
}
