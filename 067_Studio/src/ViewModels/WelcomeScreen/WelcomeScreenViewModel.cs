using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using QLicense;
using ReactiveUI;
using Studio.Assistive;
using Studio.Interactions;
using Studio.Project;
using Studio.ViewModels.Creation;
using VALVINOR.Engine;

namespace Studio.ViewModels.WelcomeScreen
{
	/// <summary>
	/// The start screen: recent scripts and projects (searched and sorted), open, create or clone, the licence footer and
	/// shortcuts to the main window's settings, about, hotkeys and Master/GPT connections.
	/// </summary>
	public class WelcomeScreenViewModel : ReactiveObject, IRoutableViewModel, IActivatableViewModel, IFileCreationHostInteractible
	{
		private readonly MainViewModel _main;
		private readonly IScriptTemplateManager _scriptTemplates;
		private readonly IProjectTemplateManager _projectTemplates;
		private readonly RecentItemsStore _recentItems;
		private IReadOnlyList<RecentItem> _items;
		private string _searchQuery = string.Empty;
		private StoryItemsSortType _selectedSortType = StoryItemsSortType.ByDate;
		private string _productVersion = string.Empty;
		private LicenseInfo _licenseInfo;

		public WelcomeScreenViewModel(MainViewModel main, IScriptTemplateManager scriptTemplates, IProjectTemplateManager projectTemplates,
			RecentItemsStore recentItems)
		{
			_main = main;
			_scriptTemplates = scriptTemplates;
			_projectTemplates = projectTemplates;
			_recentItems = recentItems;
			_items = recentItems.Load();
			_licenseInfo = Validate.ValidateLicenseByPath();

			OpenFile = ReactiveCommand.CreateFromObservable(
				() => ShowSingleFileSelectionDialogInteraction.Handle(Unit.Default)
					.Where(path => !string.IsNullOrEmpty(path))
					.SelectMany(path => _main.OpenPath(path))
					.DefaultIfEmpty(Unit.Default));
			OpenFile.ThrownExceptions.Subscribe(ex => MessageInteractions.Error.Handle(ex).Subscribe());
			IsLoadingProjectScreen = OpenFile.IsExecuting;

			CreateNew = CreateFileCommand(FileCreationKind.Any);
			CreateNewScriptCommand = CreateFileCommand(FileCreationKind.Script);
			CreateNewProjectCommand = CreateFileCommand(FileCreationKind.Project);
			CloneRepositoryViewCommand = CreateFileCommand(FileCreationKind.CloneRepository);

			AddLicenseCommand = ReactiveCommand.CreateFromObservable(
				() => DialogInteractions.ShowActivationDialog.Handle(new ActivationViewModel(KnowledgeBaseManager.Root)));
			AddLicenseCommand.Subscribe(_ => LicenseInfo = Validate.ValidateLicenseByPath());

			ShowAboutProductViewCommand = main.OpenAboutWindow;
			OpenSettingsCommand = main.OpenSettingsScreen;
			OpenHotkeyCommand = main.OpenHotkeyWindow;
			ConnectToMasterCommand = main.ConnectToMaster;
			ConnectToGptCommand = main.ConnectToGpt;
			ReturnToPreviousScreen = ReactiveCommand.CreateFromObservable(
				() => main.Router.NavigateBack.Execute().Select(_ => Unit.Default),
				main.Router.CurrentViewModel.Select(_ => main.Router.NavigationStack.Count > 1));

			this.WhenAnyValue(x => x.SearchQuery, x => x.SelectedSortType)
				.Subscribe(_ => RefreshStoryItems());

			this.WhenActivated((CompositeDisposable _) => LicenseInfo = Validate.ValidateLicenseByPath());
		}

		public string UrlPathSegment => "welcome";

		public IScreen HostScreen => _main;

		public ViewModelActivator Activator { get; } = new();

		public ObservableCollection<StoryItemViewModel> StoryItems { get; } = new();

		public IReadOnlyList<StoryItemsSortType> SortTypes { get; } = Enum.GetValues<StoryItemsSortType>();

		public StoryItemsSortType SelectedSortType
		{
			get => _selectedSortType;
			set => this.RaiseAndSetIfChanged(ref _selectedSortType, value);
		}

		public string SearchQuery
		{
			get => _searchQuery;
			set => this.RaiseAndSetIfChanged(ref _searchQuery, value);
		}

		/// <summary>Set by the view from the file version of Studio.</summary>
		public string ProductVersion
		{
			get => _productVersion;
			set => this.RaiseAndSetIfChanged(ref _productVersion, value);
		}

		public LicenseInfo LicenseInfo
		{
			get => _licenseInfo;
			private set
			{
				this.RaiseAndSetIfChanged(ref _licenseInfo, value);
				this.RaisePropertyChanged(nameof(CanAddLicense));
			}
		}

		/// <summary>Without a valid licence (demo) a licence can be added.</summary>
		public bool CanAddLicense => LicenseInfo?.Status != LicenseStatus.VALID;

		public IObservable<bool> IsLoadingProjectScreen { get; }

		public ReactiveCommand<Unit, Unit> OpenFile { get; }

		public ReactiveCommand<Unit, Unit> CreateNew { get; }

		public ReactiveCommand<Unit, Unit> CreateNewScriptCommand { get; }

		public ReactiveCommand<Unit, Unit> CreateNewProjectCommand { get; }

		public ReactiveCommand<Unit, Unit> CloneRepositoryViewCommand { get; }

		public ReactiveCommand<Unit, bool> AddLicenseCommand { get; }

		public ReactiveCommand<Unit, Unit> ShowAboutProductViewCommand { get; }

		public ReactiveCommand<Unit, Unit> OpenSettingsCommand { get; }

		public ReactiveCommand<Unit, Unit> OpenHotkeyCommand { get; }

		public ReactiveCommand<Unit, Unit> ConnectToMasterCommand { get; }

		public ReactiveCommand<Unit, Unit> ConnectToGptCommand { get; }

		public ReactiveCommand<Unit, Unit> ReturnToPreviousScreen { get; }

		/// <summary>Output: the chosen file, null when cancelled.</summary>
		public Interaction<Unit, string> ShowSingleFileSelectionDialogInteraction { get; } = new();

		public Interaction<FileCreationHostViewModel, bool> ShowFileCreationDialogInteraction { get; } = new();

		/// <summary>Runs OpenFile once this screen's view is active (its file dialog is bound then).</summary>
		public IObservable<Unit> OpenFileWhenShown() =>
			Observable.Defer(() => Activator.Activated.Take(1).StartWith(Unit.Default))
				.Where(_ => ReferenceEquals(_main.Router.GetCurrentViewModel(), this))
				.Take(1)
				.SelectMany(_ => OpenFile.Execute());

		public void SetRecentItems(IReadOnlyList<RecentItem> items)
		{
			_items = items;
			RefreshStoryItems();
		}

		private ReactiveCommand<Unit, Unit> CreateFileCommand(FileCreationKind kind) =>
			ReactiveCommand.CreateFromObservable(() =>
			{
				var host = new FileCreationHostViewModel(_scriptTemplates, _projectTemplates, kind);
				return ShowFileCreationDialogInteraction.Handle(host)
					.Select(created => created ? FindOpenablePath(host.CreatedFilePath) : null)
					.Where(path => path != null)
					.SelectMany(path => _main.OpenPath(path!))
					.DefaultIfEmpty(Unit.Default);
			});

		/// <summary>The created file itself, or for a cloned folder the first Studio file in it (none: null).</summary>
		internal static string? FindOpenablePath(string? path) => path switch
		{
			null => null,
			_ when Directory.Exists(path) => Directory.EnumerateFiles(path, "*" + StudioFiles.Extension, SearchOption.AllDirectories).OrderBy(p => p.Length).FirstOrDefault(),
			_ => path,
		};

		private void RefreshStoryItems()
		{
			StoryItems.Clear();
			foreach (var item in RecentItemsStore.Filter(_items, SearchQuery, SelectedSortType))
			{
				var viewModel = new StoryItemViewModel(item.Type, item.FullPath, item.OpenDateTime);
				viewModel.OpenFile.SelectMany(path => _main.OpenPath(path)).Subscribe();
				viewModel.DeleteStoryItemCommand.Subscribe(deleted => SetRecentItems(_recentItems.Remove(deleted.FullPath)));
				StoryItems.Add(viewModel);
			}
		}
	}
}
