using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Project;

namespace Studio.ViewModels.Creation
{
	public enum FileCreationKind
	{
		Any,
		Script,
		Project,
		CloneRepository,
	}

	/// <summary>
	/// The file-creation dialog: routes from the intro page to the script, project or clone page. CreatedFilePath holds
	/// what the page's create command produced (the script or project file, or the cloned folder).
	/// </summary>
	public class FileCreationHostViewModel : ReactiveObject, IScreen
	{
		private string? _createdFilePath;

		public FileCreationHostViewModel(IScriptTemplateManager scriptTemplates, IProjectTemplateManager projectTemplates,
			FileCreationKind kind = FileCreationKind.Any, string? directoryPath = null, string? projectPath = null)
		{
			ScriptTemplates = scriptTemplates;
			ProjectTemplates = projectTemplates;
			DirectoryPath = directoryPath ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			ProjectPath = projectPath;
			IsDirectoryPathReadOnly = directoryPath != null && projectPath != null;

			SelectDirectoryCommand = ReactiveCommand.CreateFromObservable(() => SelectDirectoryInteraction.Handle(Unit.Default));

			Router.CurrentViewModel
				.OfType<FileCreationPageViewModel>()
				.Select(page => page.CreateCommand)
				.Switch()
				.Subscribe(path => CreatedFilePath = path);

			Router.Navigate.Execute(kind switch
			{
				FileCreationKind.Script => new ScriptCreationPageViewModel(this),
				FileCreationKind.Project => new ProjectCreationPageViewModel(this),
				FileCreationKind.CloneRepository => new CloneRepositoryViewModel(this),
				_ => new CreationIntroPageViewModel(this),
			}).Subscribe();
		}

		public RoutingState Router { get; } = new();

		public IScriptTemplateManager ScriptTemplates { get; }

		public IProjectTemplateManager ProjectTemplates { get; }

		/// <summary>Where new files go by default (the open project's folder, else Documents).</summary>
		public string DirectoryPath { get; }

		/// <summary>The open project's file, which a new script can join; null without a project.</summary>
		public string? ProjectPath { get; }

		public bool IsDirectoryPathReadOnly { get; }

		public string? CreatedFilePath
		{
			get => _createdFilePath;
			private set => this.RaiseAndSetIfChanged(ref _createdFilePath, value);
		}

		/// <summary>Output: the chosen folder, null when cancelled.</summary>
		public ReactiveCommand<Unit, string?> SelectDirectoryCommand { get; }

		public Interaction<Unit, string?> SelectDirectoryInteraction { get; } = new();
	}

	/// <summary>A page of the creation dialog whose CreateCommand yields the created path and closes the dialog.</summary>
	public abstract class FileCreationPageViewModel : ReactiveObject, IRoutableViewModel
	{
		protected FileCreationPageViewModel(FileCreationHostViewModel hostViewModel)
		{
			HostViewModel = hostViewModel;
			CancelCommand = ReactiveCommand.Create(() => { });
		}

		public FileCreationHostViewModel HostViewModel { get; }

		public IScreen HostScreen => HostViewModel;

		public abstract string UrlPathSegment { get; }

		public abstract ReactiveCommand<Unit, string> CreateCommand { get; }

		public ReactiveCommand<Unit, Unit> CancelCommand { get; }
	}

	public class CreationIntroPageViewModel : ReactiveObject, IRoutableViewModel
	{
		public CreationIntroPageViewModel(FileCreationHostViewModel host)
		{
			HostScreen = host;
			NavigateToScriptPageCommand = ReactiveCommand.CreateFromObservable(() => host.Router.Navigate.Execute(new ScriptCreationPageViewModel(host)).Select(_ => Unit.Default));
			NavigateToProjectPageCommand = ReactiveCommand.CreateFromObservable(() => host.Router.Navigate.Execute(new ProjectCreationPageViewModel(host)).Select(_ => Unit.Default));
		}

		public string UrlPathSegment => "intro";

		public IScreen HostScreen { get; }

		public ReactiveCommand<Unit, Unit> NavigateToScriptPageCommand { get; }

		public ReactiveCommand<Unit, Unit> NavigateToProjectPageCommand { get; }
	}
}
