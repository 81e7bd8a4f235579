using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Assistive;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.Project;
using Studio.Settings;
using Studio.ViewModels.GPT;
using Studio.ViewModels.Master;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;
using Studio.ViewModels.SettingsScreen;
using Studio.ViewModels.WelcomeScreen;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels
{
	/// <summary>
	/// The main window: routes between the welcome screen and the project screen (the stack is [welcome], [project] or
	/// [project, welcome]), and serves the hamburger menu, the settings and about panels and the Master/GPT dialogs.
	/// </summary>
	public class MainViewModel : ReactiveObject, IScreen
	{
		private readonly ProjectScreenServices _services;
		private readonly RecentItemsStore _recentItems = new();
		private readonly ObservableAsPropertyHelper<ProjectScreenViewModel?> _projectScreen;
		private readonly ObservableAsPropertyHelper<bool> _canSave;
		private readonly ObservableAsPropertyHelper<bool> _canUseFiles;
		private SettingsScreenViewModel _settingsScreenViewModel;
		private AboutProductViewModel _aboutProductViewModel;

		public MainViewModel(
			IStudioPlatformOptions platformOptions,
			IScriptVisualStateManager scriptVisualStateManager,
			IScriptTemplateManager scriptTemplateManager,
			IProjectTemplateManager projectTemplateManager,
			IMasterProjects masterProjects,
			IStudioNotificationManager notificationManager,
			IStudioNotificationHandlerContainer notificationHandlerContainer,
			IRoslynPadHostProvider roslynPadHostProvider,
			ISolutionGenerator solutionGenerator,
			ILayoutSerializer layoutSerializer)
		{
			_services = new ProjectScreenServices(platformOptions, scriptVisualStateManager, scriptTemplateManager, projectTemplateManager,
				masterProjects, notificationManager, notificationHandlerContainer, roslynPadHostProvider, solutionGenerator, layoutSerializer);

			_settingsScreenViewModel = new SettingsScreenViewModel(ApplicationSettings.Default, layoutSerializer);
			_aboutProductViewModel = new AboutProductViewModel(KnowledgeBaseManager.Root);
			WelcomeScreen = new WelcomeScreenViewModel(this, scriptTemplateManager, projectTemplateManager, _recentItems);

			_projectScreen = Router.CurrentViewModel
				.Select(_ => Router.NavigationStack.OfType<ProjectScreenViewModel>().LastOrDefault())
				.ToProperty(this, x => x.ProjectScreen);
			_canSave = Router.CurrentViewModel.Select(vm => vm is ProjectScreenViewModel).ToProperty(this, x => x.CanSave);
			_canUseFiles = this.WhenAnyValue(x => x.ProjectScreen)
				.Select(p => p?.WhenAnyValue(x => x.IsExecuting) ?? Observable.Return(false))
				.Switch()
				.Select(executing => !executing)
				.ToProperty(this, x => x.CanOpenFile);

			var canSave = this.WhenAnyValue(x => x.CanSave);
			var canUseFiles = this.WhenAnyValue(x => x.CanOpenFile);

			NavigateToWelcomeScreen = ReactiveCommand.CreateFromObservable(
				() => Router.GetCurrentViewModel() is WelcomeScreenViewModel
					? Observable.Return(Unit.Default)
					: Router.Navigate.Execute(WelcomeScreen).Select(_ => Unit.Default));
			ReturnToPreviousScreen = ReactiveCommand.CreateFromObservable(ReturnToPrevious);
			Save = ReactiveCommand.CreateFromObservable(() => ProjectScreen!.Save.Execute(), canSave);
			SaveAs = ReactiveCommand.CreateFromObservable(() => ProjectScreen!.SaveAs.Execute(), canSave);
			OpenFile = ReactiveCommand.CreateFromObservable(
				() => NavigateToWelcomeScreen.Execute().SelectMany(_ => WelcomeScreen.OpenFileWhenShown()), canUseFiles);
			CreateNew = ReactiveCommand.CreateFromObservable(
				() => Router.GetCurrentViewModel() is ProjectScreenViewModel project
					? project.CreateNewFile.Execute().Select(_ => Unit.Default)
					: WelcomeScreen.CreateNew.Execute().Select(_ => Unit.Default),
				canUseFiles);
			OpenSettingsScreen = ReactiveCommand.Create(() => { SettingsScreenViewModel.IsShowed = true; });
			OpenAboutWindow = ReactiveCommand.Create(() => { AboutProductViewModel.IsShowed = true; });
			OpenHotkeyWindow = ReactiveCommand.CreateFromObservable(() => ShowHotckeyInformation.Handle(Unit.Default));
			OpenKnowledgeBase = ReactiveCommand.Create(KnowledgeBaseManager.OpenMainPage);
			ConnectToMaster = ReactiveCommand.CreateFromObservable(
				() => ShowMasterConnectionDialog.Handle(new MasterConnectionHostViewModel()));
			ConnectToGpt = ReactiveCommand.CreateFromObservable(
				() => ShowGptConnectionDialog.Handle(new GptConnectionConfigurationViewModel()));

			Router.Navigate.Execute(WelcomeScreen).Subscribe();
			notificationHandlerContainer.CheckAll(notificationManager);
		}

		public RoutingState Router { get; } = new();

		public WelcomeScreenViewModel WelcomeScreen { get; }

		/// <summary>The open project screen (also while the welcome screen is shown over it).</summary>
		public ProjectScreenViewModel? ProjectScreen => _projectScreen.Value;

		public SettingsScreenViewModel SettingsScreenViewModel
		{
			get => _settingsScreenViewModel;
			set => this.RaiseAndSetIfChanged(ref _settingsScreenViewModel, value);
		}

		public AboutProductViewModel AboutProductViewModel
		{
			get => _aboutProductViewModel;
			set => this.RaiseAndSetIfChanged(ref _aboutProductViewModel, value);
		}

		public bool CanSave => _canSave.Value;

		public bool CanSaveAs => _canSave.Value;

		/// <summary>Files can be opened or created unless the open project is running.</summary>
		public bool CanOpenFile => _canUseFiles.Value;

		public bool CanCreateNew => _canUseFiles.Value;

		public ReactiveCommand<Unit, Unit> NavigateToWelcomeScreen { get; }

		public ReactiveCommand<Unit, Unit> ReturnToPreviousScreen { get; }

		public ReactiveCommand<Unit, Unit> Save { get; }

		public ReactiveCommand<Unit, Unit> SaveAs { get; }

		public ReactiveCommand<Unit, Unit> OpenFile { get; }

		public ReactiveCommand<Unit, Unit> CreateNew { get; }

		public ReactiveCommand<Unit, Unit> OpenSettingsScreen { get; }

		public ReactiveCommand<Unit, Unit> OpenAboutWindow { get; }

		public ReactiveCommand<Unit, Unit> OpenHotkeyWindow { get; }

		public ReactiveCommand<Unit, Unit> OpenKnowledgeBase { get; }

		public ReactiveCommand<Unit, Unit> ConnectToMaster { get; }

		public ReactiveCommand<Unit, Unit> ConnectToGpt { get; }

		public Interaction<MasterConnectionHostViewModel, Unit> ShowMasterConnectionDialog { get; } = new();

		public Interaction<GptConnectionConfigurationViewModel, Unit> ShowGptConnectionDialog { get; } = new();

		public Interaction<Unit, Unit> ShowHotckeyInformation { get; } = new();

		/// <summary>
		/// Opens a script or project file in a new project screen, once the open one (if any) has saved or discarded
		/// its changes; the open one is then dropped. Emits nothing when the user backs out.
		/// </summary>
		public IObservable<Unit> OpenPath(string path)
		{
			var current = ProjectScreen;
			var release = current == null ? Observable.Return(true) : current.SaveOrDiscardChanges.Execute();
			return release
				.Where(released => released)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Select(_ =>
				{
					var screen = new ProjectScreenViewModel(this, _services, path);
					current?.Dispose();
					var type = screen.IsProjectOpen ? StoryItemTypes.Project : StoryItemTypes.File;
					WelcomeScreen.SetRecentItems(_recentItems.Add(type, Path.GetFullPath(path), DateTime.Now));
					return screen;
				})
				.SelectMany(screen => Router.NavigateAndReset.Execute(screen))
				.Select(_ => Unit.Default);
		}

		/// <summary>Escape: closes an open side panel, else goes back from the welcome screen to the project.</summary>
		private IObservable<Unit> ReturnToPrevious()
		{
			if (SettingsScreenViewModel.IsShowed || AboutProductViewModel.IsShowed)
			{
				SettingsScreenViewModel.IsShowed = false;
				AboutProductViewModel.IsShowed = false;
				return Observable.Return(Unit.Default);
			}

			return Router.GetCurrentViewModel() is WelcomeScreenViewModel && Router.NavigationStack.Count > 1
				? Router.NavigateBack.Execute().Select(_ => Unit.Default)
				: Observable.Return(Unit.Default);
		}
	}
}
