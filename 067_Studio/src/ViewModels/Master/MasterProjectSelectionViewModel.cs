using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Interactions;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels.Master
{
	/// <summary>The projects of the connected Master, filtered by name; Confirm binds the local project to the selected one.</summary>
	public class MasterProjectSelectionViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly MasterProjectSetupViewModel _setup;
		private readonly ObservableAsPropertyHelper<IReadOnlyList<IProjectInfo>> _projects;
		private readonly ObservableAsPropertyHelper<IReadOnlyList<IProjectInfo>> _filteredProjects;
		private readonly ObservableAsPropertyHelper<bool> _hasProjects;
		private IProjectInfo? _selectedProject;
		private string _filterText = string.Empty;

		public MasterProjectSelectionViewModel(MasterProjectSetupViewModel setup)
		{
			_setup = setup;
			LoadProjects = ReactiveCommand.CreateFromTask(token => setup.Master.GetProjectsAsync(token));
			_projects = LoadProjects.ToProperty(this, x => x.Projects, Array.Empty<IProjectInfo>());
			_filteredProjects = this.WhenAnyValue(x => x.Projects, x => x.FilterText,
					(projects, filter) => (IReadOnlyList<IProjectInfo>)projects
						.Where(p => string.IsNullOrWhiteSpace(filter) || p.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)).ToList())
				.ToProperty(this, x => x.FilteredProjects, Array.Empty<IProjectInfo>());
			_hasProjects = this.WhenAnyValue(x => x.Projects, projects => projects.Count > 0).ToProperty(this, x => x.HasProjects);
			Confirm = ReactiveCommand.Create(() => setup.OnProjectChosen(SelectedProject!.Id),
				this.WhenAnyValue(x => x.SelectedProject).Select(p => p != null));
			GoBack = ReactiveCommand.CreateFromObservable(setup.GoBack);
			GoCreateProjectCommand = setup.CreateProject;
			LoadProjects.ThrownExceptions.SelectMany(MessageInteractions.MasterProjectGetInfoError.Handle).Subscribe();
			LoadProjects.Execute().Subscribe(_ => { }, _ => { });
		}

		public string UrlPathSegment => "select";

		public IScreen HostScreen => _setup;

		public ReactiveCommand<Unit, IReadOnlyList<IProjectInfo>> LoadProjects { get; }

		public IReadOnlyList<IProjectInfo> Projects => _projects.Value;

		public IReadOnlyList<IProjectInfo> FilteredProjects => _filteredProjects.Value;

		public bool HasProjects => _hasProjects.Value;

		public string FilterText
		{
			get => _filterText;
			set => this.RaiseAndSetIfChanged(ref _filterText, value);
		}

		public IProjectInfo? SelectedProject
		{
			get => _selectedProject;
			set => this.RaiseAndSetIfChanged(ref _selectedProject, value);
		}

		public ReactiveCommand<Unit, Unit> Confirm { get; }

		public ReactiveCommand<Unit, Unit> GoBack { get; }

		public ReactiveCommand<Unit, Unit> GoCreateProjectCommand { get; }
	}
}
