using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Assistive.Activities;
using Studio.Assistive.RepresentationEngine.Enums;
using VALVINOR.Core;
using VALVINOR.Enums;

namespace Studio.ViewModels.ProjectScreen.Panels.Activities
{
	/// <summary>A group of the activity tree (Activity null) or an activity.</summary>
	public class ActivityTreeItemViewModel : ReactiveObject
	{
		public ActivityTreeItemViewModel(string name, Activity? activity = null)
		{
			Name = name;
			Activity = activity;
		}

		public string Name { get; }

		public Activity? Activity { get; }

		public string? Description => Activity?.Description;

		public ObservableCollection<ActivityTreeItemViewModel> Children { get; } = new();

		public bool IsExpanded { get; set; }

		public override string ToString() => Name;
	}

	public record ActivitySortTypeItem(ActivitySortTypes SortType)
	{
		public override string ToString() => SortType.ToString();
	}

	public record PlatformFilterItem(OSType PlatformFilter)
	{
		public override string ToString() => PlatformFilter.ToString();
	}

	/// <summary>
	/// The activity panel: the user's activities grouped by their path, filtered by text (in the name, description
	/// and/or tags, as chosen) and by platform, sorted as given or by name. ActivityToAddInScript yields the activity
	/// picked to add to the active script.
	/// </summary>
	public class ActivityPanelViewModel : ReactiveObject
	{
		private string _filterText = string.Empty;
		private bool _isFilterByName = true;
		private bool _isFilterByDescription;
		private bool _isFilterByTags;
		private ActivitySortTypeItem _selectedSortType;
		private PlatformFilterItem _selectedPlatformFilter;
		private bool _sortRootItemsAlphabetically;
		private double _hiddenActivitiesTreeViewHeight = 150;
		private IReadOnlyList<ActivityTreeItemViewModel> _activityTree = Array.Empty<ActivityTreeItemViewModel>();

		public ActivityPanelViewModel() : this(() => ActivityManager.List)
		{
		}

		public ActivityPanelViewModel(Func<IEnumerable<Activity>> activities)
		{
			SortTypes = Enum.GetValues<ActivitySortTypes>().Select(t => new ActivitySortTypeItem(t)).ToList();
			PlatformFilters = Enum.GetValues<OSType>().Select(t => new PlatformFilterItem(t)).ToList();
			_selectedSortType = SortTypes[0];
			_selectedPlatformFilter = PlatformFilters[0];

			ActivityToAddInScript = ReactiveCommand.Create<ActivityTreeItemViewModel, Activity>(item => item.Activity!);
			ClearPlatformFilterCommand = ReactiveCommand.Create(() => { SelectedPlatformFilter = PlatformFilters[0]; });

			this.WhenAnyValue(x => x.FilterText, x => x.IsFilterByName, x => x.IsFilterByDescription, x => x.IsFilterByTags,
					x => x.SelectedSortType, x => x.SelectedPlatformFilter, x => x.SortRootItemsAlphabetically, (_, _, _, _, _, _, _) => Unit.Default)
				.Throttle(TimeSpan.FromMilliseconds(150), RxApp.TaskpoolScheduler)
				.Select(_ => BuildTree(activities()))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(tree => ActivityTree = tree);
			ActivityTree = BuildTree(activities());
		}

		public IReadOnlyList<ActivityTreeItemViewModel> ActivityTree
		{
			get => _activityTree;
			private set => this.RaiseAndSetIfChanged(ref _activityTree, value);
		}

		public string FilterText
		{
			get => _filterText;
			set => this.RaiseAndSetIfChanged(ref _filterText, value);
		}

		public bool IsFilterByName
		{
			get => _isFilterByName;
			set => this.RaiseAndSetIfChanged(ref _isFilterByName, value);
		}

		public bool IsFilterByDescription
		{
			get => _isFilterByDescription;
			set => this.RaiseAndSetIfChanged(ref _isFilterByDescription, value);
		}

		public bool IsFilterByTags
		{
			get => _isFilterByTags;
			set => this.RaiseAndSetIfChanged(ref _isFilterByTags, value);
		}

		public IReadOnlyList<ActivitySortTypeItem> SortTypes { get; }

		public ActivitySortTypeItem SelectedSortType
		{
			get => _selectedSortType;
			set => this.RaiseAndSetIfChanged(ref _selectedSortType, value);
		}

		/// <summary>With alphabetical sorting, also the groups by name (else in the order given).</summary>
		public bool SortRootItemsAlphabetically
		{
			get => _sortRootItemsAlphabetically;
			set => this.RaiseAndSetIfChanged(ref _sortRootItemsAlphabetically, value);
		}

		public IReadOnlyList<PlatformFilterItem> PlatformFilters { get; }

		public PlatformFilterItem SelectedPlatformFilter
		{
			get => _selectedPlatformFilter;
			set => this.RaiseAndSetIfChanged(ref _selectedPlatformFilter, value);
		}

		public double HiddenActivitiesTreeViewHeight
		{
			get => _hiddenActivitiesTreeViewHeight;
			set => this.RaiseAndSetIfChanged(ref _hiddenActivitiesTreeViewHeight, value);
		}

		public ReactiveCommand<ActivityTreeItemViewModel, Activity> ActivityToAddInScript { get; }

		public ReactiveCommand<Unit, Unit> ClearPlatformFilterCommand { get; }

		public bool Matches(Activity activity)
		{
			if (activity.NotForUser || activity.Deprecated)
				return false;

			var platforms = activity.SupportedPlatforms ?? new List<PlatformCompatibilityTypes>();
			var platformOk = SelectedPlatformFilter.PlatformFilter switch
			{
				OSType.Windows => platforms.Count == 0 || platforms.Contains(PlatformCompatibilityTypes.Windows),
				OSType.Linux => platforms.Contains(PlatformCompatibilityTypes.Linux) || platforms.Contains(PlatformCompatibilityTypes.PartiallyLinux),
				_ => true,
			};
			if (!platformOk)
				return false;

			var text = FilterText?.Trim();
			if (string.IsNullOrEmpty(text))
				return true;
			bool Has(string? value) => value?.Contains(text, StringComparison.CurrentCultureIgnoreCase) == true;
			return IsFilterByName && Has(activity.ScreenName)
			       || IsFilterByDescription && Has(activity.Description)
			       || IsFilterByTags && (activity.Tags?.Any(Has) ?? false);
		}

		public IReadOnlyList<ActivityTreeItemViewModel> BuildTree(IEnumerable<Activity> activities)
		{
			var alphabetical = SelectedSortType.SortType == ActivitySortTypes.Alphabetical;
			var matching = activities.Where(Matches).ToList();
			var ordered = alphabetical
				? matching.OrderBy(a => a.ScreenName, StringComparer.CurrentCultureIgnoreCase)
				: matching.OrderBy(a => a.PathIndex?.FirstOrDefault() ?? int.MaxValue).ThenBy(a => a.PathIndex?.Skip(1).FirstOrDefault() ?? 0);

			var root = new ActivityTreeItemViewModel(string.Empty);
			foreach (var activity in ordered)
			{
				var group = root;
				foreach (var segment in (activity.Path ?? string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var child = group.Children.FirstOrDefault(g => g.Activity == null && g.Name == segment);
					if (child == null)
					{
						child = new ActivityTreeItemViewModel(segment) { IsExpanded = !string.IsNullOrEmpty(FilterText) };
						group.Children.Add(child);
					}

					group = child;
				}

				group.Children.Add(new ActivityTreeItemViewModel(activity.ScreenName, activity));
			}

			var roots = root.Children.ToList();
			return alphabetical && SortRootItemsAlphabetically
				? roots.OrderBy(r => r.Name, StringComparer.CurrentCultureIgnoreCase).ToList()
				: roots;
		}
	}
}
