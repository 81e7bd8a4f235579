using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.MasterServer;
using Studio.ViewModels.Master.Projects.Setup;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels.Master
{
	/// <summary>
	/// Binds a local project to a project of the connected Master: select an existing one or create one from the
	/// project's archive. The chosen project's id goes to OnProjectChosen; the dialog then closes with true.
	/// </summary>
	public class MasterProjectSetupViewModel : ReactiveObject, IScreen
	{
		public MasterProjectSetupViewModel(IMasterProjects master, string projectName, Func<string, string, IObservable<int>> createProject, Action<int> onProjectChosen)
		{
			Master = master;
			ProjectName = projectName;
			CreateNewProject = createProject;
			OnProjectChosen = onProjectChosen;
			var isSelection = Router.CurrentViewModel.Select(vm => vm is MasterProjectSelectionViewModel);
			var isCreation = Router.CurrentViewModel.Select(vm => vm is MasterProjectCreatingViewModel);
			CreateProject = ReactiveCommand.CreateFromObservable(() => Router.Navigate.Execute(new MasterProjectCreatingViewModel(this)).Select(_ => Unit.Default),
				isCreation.Select(b => !b));
			SelectProject = ReactiveCommand.CreateFromObservable(() => Router.Navigate.Execute(new MasterProjectSelectionViewModel(this)).Select(_ => Unit.Default),
				isSelection.Select(b => !b));
			Router.Navigate.Execute(new MasterProjectSelectionViewModel(this)).Subscribe();
		}

		public RoutingState Router { get; } = new();

		public IMasterProjects Master { get; }

		/// <summary>The local project's name, proposed for a new Master project.</summary>
		public string ProjectName { get; }

		/// <summary>Uploads the project as a new Master project (name, description); emits its id.</summary>
		public Func<string, string, IObservable<int>> CreateNewProject { get; }

		public Action<int> OnProjectChosen { get; }

		public ReactiveCommand<Unit, Unit> CreateProject { get; }

		public ReactiveCommand<Unit, Unit> SelectProject { get; }

		/// <summary>Back to the previous page, or to the project list when there is none.</summary>
		public IObservable<Unit> GoBack() => Router.NavigationStack.Count > 1
			? Router.NavigateBack.Execute().Select(_ => Unit.Default)
			: Router.NavigateAndReset.Execute(new MasterProjectSelectionViewModel(this)).Select(_ => Unit.Default);
	}
}
