using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Studio.Interactions;
using Studio.MasterServer;
using Studio.Project;
using Studio.ViewModels.Master;
using VALVINOR.Master.Enum;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>
	/// The open project's tree: its files (add, open, remove, rename, main script), the dependency and package
	/// managers, and the expander pages (project properties, upload to the connected Master) in MasterControlRouter.
	/// </summary>
	public class ProjectTreeMainContentViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly ProjectScreenViewModel _screen;
		private string _filteredText = string.Empty;
		private object? _selectedItem;

		public ProjectTreeMainContentViewModel(IScreen hostScreen, ProjectScreenViewModel screen, ProjectTreeViewModel projectTree)
		{
			HostScreen = hostScreen;
			_screen = screen;
			ProjectTree = projectTree;
			var selectedFile = this.WhenAnyValue(x => x.SelectedItem).Select(item => item is ProjectTreeFileViewModel);

			AddFiles = ReactiveCommand.CreateFromObservable(() => ShowOpenFileDialog.Handle(Unit.Default).SelectMany(paths =>
			{
				// A cancelled dialog gives null; files outside the project folder are refused.
				var files = paths?.ToList() ?? new List<string>();
				var outside = files.Where(path => !Path.GetFullPath(path).StartsWith(Catalog + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)).ToList();
				foreach (var path in files.Except(outside))
					ProjectTree.AddFile(Path.GetRelativePath(Catalog, path));
				return outside.Count > 0 ? FileNotInCurrentDirectoryError.Handle(Unit.Default) : Observable.Return(Unit.Default);
			}));
			OpenFile = ReactiveCommand.Create(() =>
			{
				if (SelectedItem is not ProjectTreeFileViewModel file)
					return;
				if (string.Equals(Path.GetExtension(file.FullPath), StudioFiles.Extension, StringComparison.OrdinalIgnoreCase))
					screen.OpenDocument(file.FullPath);
				else
					VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(file.FullPath);
			});
			RemoveFile = ReactiveCommand.CreateFromObservable(() => ShowChangeFileInDependenciesDialog.Handle(Unit.Default)
				.Where(confirmed => confirmed)
				.Do(_ => screen.DeleteFile(((ProjectTreeFileViewModel)SelectedItem!).FullPath))
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default), selectedFile);
			RenameFile = ReactiveCommand.CreateFromObservable(() => screen.RenameFile(((ProjectTreeFileViewModel)SelectedItem!).FullPath), selectedFile);
			SetAsMain = ReactiveCommand.Create(() => ProjectTree.SetMainScript(((ProjectTreeFileViewModel)SelectedItem!).FullPath), selectedFile);

			ShowDependencyManagerWindow = ReactiveCommand.CreateFromObservable(() => ShowDependencyManager.Handle(ProjectTree));
			ShowNugetManagerWindow = ReactiveCommand.CreateFromObservable(() => ShowNugetManager.Handle(ProjectTree));

			var connected = MasterConnection.WhenAnyValue(x => x.Status).Select(status => status == ConnectionStatus.Connected);
			connected.Subscribe(_ => this.RaisePropertyChanged(nameof(ShowExlamenationIcon)));
			UploadProjectToMaster = ReactiveCommand.CreateFromObservable(() => SaveChanges()
				.SelectMany(proceed => !proceed ? Observable.Return(false)
					: ProjectTree.MasterUploadId != null ? Observable.Return(true)
					: ShowProjectSetupDialog.Handle(CreateProjectSetup()))
				.Where(bound => bound)
				.SelectMany(_ => MasterControlRouter.NavigateAndReset.Execute(new ProjectTreeUploadContentViewModel(this)))
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default), connected);
			NavigateToUploadProjectToMasterCommand = ReactiveCommand.CreateFromObservable(() => MasterControlRouter.NavigateAndReset
				.Execute(ProjectTree.MasterUploadId != null && MasterConnection.Status == ConnectionStatus.Connected
					? new ProjectTreeUploadContentViewModel(this)
					: new ProjectTreeMasterProjectCreatingViewModel(this))
				.Select(_ => Unit.Default));
			EditProjectProperties = ReactiveCommand.CreateFromObservable(() => MasterControlRouter.NavigateAndReset
				.Execute(new ProjectTreePropertyContentViewModel(this)).Select(_ => Unit.Default));

			foreach (var command in new IHandleObservableErrors[] { AddFiles, OpenFile, RemoveFile, RenameFile, SetAsMain, ShowDependencyManagerWindow,
				         ShowNugetManagerWindow, UploadProjectToMaster, NavigateToUploadProjectToMasterCommand, EditProjectProperties })
				command.ThrownExceptions.SelectMany(MessageInteractions.Error.Handle).Subscribe();

			this.WhenAnyValue(x => x.FilteredText).Subscribe(text =>
			{
				foreach (var file in ProjectTree.Children)
					file.IsVisible = string.IsNullOrWhiteSpace(text) || file.Name.Contains(text, StringComparison.OrdinalIgnoreCase);
			});
		}

		public string UrlPathSegment => "project-tree";

		public IScreen HostScreen { get; }

		public ProjectTreeViewModel ProjectTree { get; }

		/// <summary>The project folder.</summary>
		public string Catalog => ProjectTree.Directory;

		public UserConnection MasterConnection => UserConnection.Instance;

		/// <summary>The expander's page: project properties, upload to the Master, or binding to a Master project.</summary>
		public RoutingState MasterControlRouter { get; } = new();

		public string FilteredText
		{
			get => _filteredText;
			set => this.RaiseAndSetIfChanged(ref _filteredText, value);
		}

		public object? SelectedItem
		{
			get => _selectedItem;
			set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
		}

		public bool CanUploadToMaster => MasterConnection.Status == ConnectionStatus.Connected;

		/// <summary>Some dependencies come from a Master Studio is not connected to, so they cannot be restored or updated.</summary>
		public bool ShowExlamenationIcon => ProjectTree.Project.Dependencies.Any(d => !string.IsNullOrEmpty(d.MasterUrl)
			&& (MasterConnection.Status != ConnectionStatus.Connected || !string.Equals(d.MasterUrl, MasterConnection.ServerAddress, StringComparison.OrdinalIgnoreCase)));

		public ReactiveCommand<Unit, Unit> AddFiles { get; }

		public ReactiveCommand<Unit, Unit> OpenFile { get; }

		public ReactiveCommand<Unit, Unit> RemoveFile { get; }

		public ReactiveCommand<Unit, Unit> RenameFile { get; }

		public ReactiveCommand<Unit, Unit> SetAsMain { get; }

		public ReactiveCommand<Unit, Unit> ShowDependencyManagerWindow { get; }

		public ReactiveCommand<Unit, Unit> ShowNugetManagerWindow { get; }

		public ReactiveCommand<Unit, Unit> UploadProjectToMaster { get; }

		public ReactiveCommand<Unit, Unit> NavigateToUploadProjectToMasterCommand { get; }

		public ReactiveCommand<Unit, Unit> EditProjectProperties { get; }

		/// <summary>Output: the chosen files, null when cancelled.</summary>
		public Interaction<Unit, IEnumerable<string>> ShowOpenFileDialog { get; } = new();

		public Interaction<Unit, Unit> FileNotInCurrentDirectoryError { get; } = new();

		/// <summary>Output: whether to go on with removing the file.</summary>
		public Interaction<Unit, bool> ShowChangeFileInDependenciesDialog { get; } = new();

		/// <summary>Output: true to save, false to go on without saving, null to cancel.</summary>
		public Interaction<Unit, bool?> ShowSaveChangeDialog { get; } = new();

		/// <summary>Output: whether the project was bound to a Master project.</summary>
		public Interaction<MasterProjectSetupViewModel, bool> ShowProjectSetupDialog { get; } = new();

		public Interaction<ProjectTreeViewModel, Unit> ShowDependencyManager { get; } = new();

		public Interaction<ProjectTreeViewModel, Unit> ShowNugetManager { get; } = new();

		public Interaction<ProjectTreeViewModel, Unit> ShowRestorePackageDialog { get; } = new();

		public Interaction<Unit, Unit> CloseUploadProjectExpanderInteraction { get; } = new();

		/// <summary>The dialog that binds the project to a Master project: a chosen one, or a new one made from the project's archive.</summary>
		public MasterProjectSetupViewModel CreateProjectSetup() => new(MasterConnection, ProjectTree.Name,
			(name, description) => Observable.FromAsync(() => CreateMasterProjectAsync(name, description)),
			id => ProjectTree.MasterUploadId = id);

		/// <summary>The project folder as a zip archive in a temporary file (the caller deletes it).</summary>
		public string PackProject()
		{
			var archive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
			ZipFile.CreateFromDirectory(Catalog, archive);
			return archive;
		}

		/// <summary>The main script's path inside the archive, the entry point the Master runs.</summary>
		public string EntryPoint => ProjectTree.Project.Files.FirstOrDefault(f => f.IsMain)?.Path ?? string.Empty;

		private async Task<int> CreateMasterProjectAsync(string name, string description)
		{
			var archive = PackProject();
			try
			{
				var version = (ProjectTree.Project.Version ?? new Version(1, 0, 0)).ToString();
				await MasterConnection.UploadNewProject(EntryPoint, name, description, version, archive);
				// The new project is the newest one of that name.
				return (await MasterConnection.GetProjectsAsync()).Where(p => p.Name == name).Max(p => p.Id);
			}
			finally
			{
				File.Delete(archive);
			}
		}

		/// <summary>Asks to save modified scripts first: emits false when the user cancels.</summary>
		private IObservable<bool> SaveChanges() => !_screen.ScriptDocuments.Any(d => d.IsModified)
			? Observable.Return(true)
			: ShowSaveChangeDialog.Handle(Unit.Default).SelectMany(answer => answer switch
			{
				true => _screen.Save.Execute().Select(_ => true),
				false => Observable.Return(true),
				null => Observable.Return(false)
			});
	}
}
