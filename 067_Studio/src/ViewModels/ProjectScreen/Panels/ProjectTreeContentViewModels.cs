using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Interactions;
using Studio.ViewModels.Creation;
using Studio.ViewModels.Master;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>The project tree panel while no project is open (a lone script): create a project.</summary>
	public class ProjectTreeEmptyContentViewModel : ReactiveObject, IRoutableViewModel, IFileCreationHostInteractible
	{
		private readonly ProjectScreenViewModel _screen;

		public ProjectTreeEmptyContentViewModel(IScreen hostScreen, ProjectScreenViewModel screen)
		{
			HostScreen = hostScreen;
			_screen = screen;
			CreateProject = ReactiveCommand.CreateFromObservable(() => screen.CreateNewFile.Execute().Select(_ => Unit.Default));
		}

		public string UrlPathSegment => "project-tree-empty";

		public IScreen HostScreen { get; }

		public ReactiveCommand<Unit, Unit> CreateProject { get; }

		/// <summary>The project screen's dialog, which CreateProject opens.</summary>
		public Interaction<FileCreationHostViewModel, bool> ShowFileCreationDialogInteraction => _screen.ShowFileCreationDialogInteraction;
	}

	/// <summary>The project's name (renames the project file), folder and version; Confirm saves, Cancel closes the page.</summary>
	public class ProjectTreePropertyContentViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly ProjectTreeMainContentViewModel _main;
		private string _projectName;

		public ProjectTreePropertyContentViewModel(ProjectTreeMainContentViewModel main)
		{
			_main = main;
			_projectName = main.ProjectTree.Name;
			Confirm = ReactiveCommand.CreateFromObservable(() =>
			{
				if (ProjectName != main.ProjectTree.Name)
				{
					main.ProjectTree.Project.Name = ProjectName;
					main.ProjectTree.Project.RenameProjectFile(ProjectName);
					main.ProjectTree.Save();
				}

				return main.CloseUploadProjectExpanderInteraction.Handle(Unit.Default);
			}, this.WhenAnyValue(x => x.ProjectName).Select(name => !string.IsNullOrWhiteSpace(name)));
			Cancel = ReactiveCommand.CreateFromObservable(() => main.CloseUploadProjectExpanderInteraction.Handle(Unit.Default));
			Confirm.ThrownExceptions.SelectMany(MessageInteractions.Error.Handle).Subscribe();
		}

		public string UrlPathSegment => "project-properties";

		public IScreen HostScreen => _main.HostScreen;

		public string ProjectDirectory => _main.Catalog;

		public string ProjectName
		{
			get => _projectName;
			set => this.RaiseAndSetIfChanged(ref _projectName, value);
		}

		public string? ProjectVersion => _main.ProjectTree.Project.Version?.ToString();

		public ReactiveCommand<Unit, Unit> Confirm { get; }

		public ReactiveCommand<Unit, Unit> Cancel { get; }
	}

	/// <summary>The upload page of a project not bound to a Master project: create or select one, then upload.</summary>
	public class ProjectTreeMasterProjectCreatingViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly ProjectTreeMainContentViewModel _main;

		public ProjectTreeMasterProjectCreatingViewModel(ProjectTreeMainContentViewModel main)
		{
			_main = main;
			CreateProjectCommand = ReactiveCommand.CreateFromObservable(() => Setup(setup => setup.CreateProject));
			SelectProjectCommand = ReactiveCommand.CreateFromObservable(() => Setup(null));
			CreateProjectCommand.ThrownExceptions.Merge(SelectProjectCommand.ThrownExceptions).SelectMany(MessageInteractions.Error.Handle).Subscribe();
		}

		public string UrlPathSegment => "master-project";

		public IScreen HostScreen => _main.HostScreen;

		public ReactiveCommand<Unit, Unit> CreateProjectCommand { get; }

		public ReactiveCommand<Unit, Unit> SelectProjectCommand { get; }

		/// <summary>Output: whether the project was bound to a Master project.</summary>
		public Interaction<MasterProjectSetupViewModel, bool> ShowMasterProjectSetupWindowInteraction { get; } = new();

		/// <summary>Opens the setup dialog on the page asked for (null: the project list it starts on); once bound, the upload page follows.</summary>
		private IObservable<Unit> Setup(Func<MasterProjectSetupViewModel, ReactiveCommand<Unit, Unit>>? page)
		{
			var setup = _main.CreateProjectSetup();
			return (page == null ? Observable.Return(Unit.Default) : page(setup).Execute())
				.SelectMany(_ => ShowMasterProjectSetupWindowInteraction.Handle(setup))
				.Where(bound => bound)
				.SelectMany(_ => _main.MasterControlRouter.NavigateAndReset.Execute(new ProjectTreeUploadContentViewModel(_main)))
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default);
		}
	}
}
