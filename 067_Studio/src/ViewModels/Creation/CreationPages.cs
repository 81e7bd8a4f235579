using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using Studio.Project;
using VALVINOR.Logic.Savers;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels.Creation
{
	/// <summary>A tab of a creation page: says where it will create and creates there.</summary>
	public abstract class CreationTabViewModel : ReactiveObject
	{
		protected CreationTabViewModel(FileCreationHostViewModel hostViewModel) => HostViewModel = hostViewModel;

		public FileCreationHostViewModel HostViewModel { get; }


		/// <summary>The file (script) or folder (project) the tab will create.</summary>
		public abstract string TargetPath { get; }

		public abstract bool CanCreate { get; }

		public abstract string Create();
	}

	public class ScriptCreationPageViewModel : FileCreationPageViewModel
	{
		private CreationTabViewModel _selectedTab;

		public ScriptCreationPageViewModel(FileCreationHostViewModel host) : base(host)
		{
			Tabs = new CreationTabViewModel[] { new NewScriptCreationTabViewModel(host), new ImportScriptTemplateCreationTabViewModel(host, Locator.Current.GetService<IMasterProjects>()) };
			_selectedTab = Tabs[0];
			CreateCommand = ReactiveCommand.CreateFromObservable(
				() => (File.Exists(SelectedTab.TargetPath) ? ConfirmOverwriteInteraction.Handle(Unit.Default) : Observable.Return(true))
					.Where(confirmed => confirmed)
					.SelectMany(_ => Observable.Start(SelectedTab.Create, RxApp.TaskpoolScheduler)),
				this.WhenAnyValue(x => x.SelectedTab).Select(tab => tab?.Changed.Select(_ => tab.CanCreate).StartWith(tab.CanCreate) ?? Observable.Return(false)).Switch());
		}

		public override string UrlPathSegment => "script";

		public IReadOnlyList<CreationTabViewModel> Tabs { get; }

		public CreationTabViewModel SelectedTab
		{
			get => _selectedTab;
			set => this.RaiseAndSetIfChanged(ref _selectedTab, value);
		}

		public override ReactiveCommand<Unit, string> CreateCommand { get; }

		/// <summary>Asked when the script file exists; true overwrites it.</summary>
		public Interaction<Unit, bool> ConfirmOverwriteInteraction { get; } = new();
	}

	public class ProjectCreationPageViewModel : FileCreationPageViewModel
	{
		private CreationTabViewModel _selectedTab;

		public ProjectCreationPageViewModel(FileCreationHostViewModel host) : base(host)
		{
			Tabs = new CreationTabViewModel[]
			{
				new NewProjectCreationTabViewModel(host),
				new ImportProjectTemplateCreationTabViewModel(host, Locator.Current.GetService<IMasterProjects>()),
				new ImportProjectCreationTabViewModel(host, Locator.Current.GetService<IMasterProjects>()),
			};
			_selectedTab = Tabs[0];
			CreateCommand = ReactiveCommand.CreateFromObservable(
				() => Directory.Exists(SelectedTab.TargetPath)
					? NotifyDirectoryExistsInteraction.Handle(SelectedTab.TargetPath).SelectMany(_ => Observable.Empty<string>())
					: Observable.Start(SelectedTab.Create, RxApp.TaskpoolScheduler),
				this.WhenAnyValue(x => x.SelectedTab).Select(tab => tab?.Changed.Select(_ => tab.CanCreate).StartWith(tab.CanCreate) ?? Observable.Return(false)).Switch());
		}

		public override string UrlPathSegment => "project";

		public IReadOnlyList<CreationTabViewModel> Tabs { get; }

		public CreationTabViewModel SelectedTab
		{
			get => _selectedTab;
			set => this.RaiseAndSetIfChanged(ref _selectedTab, value);
		}

		public override ReactiveCommand<Unit, string> CreateCommand { get; }

		/// <summary>Input: the project folder that already exists (nothing is created then).</summary>
		public Interaction<string, Unit> NotifyDirectoryExistsInteraction { get; } = new();
	}

	public class NewScriptCreationTabViewModel : CreationTabViewModel
	{
		private string _scriptName = "Script";
		private string _scriptDirectoryPath;
		private bool _addScriptToProject;
		private ScriptTemplate _selectedScriptTemplate;

		public NewScriptCreationTabViewModel(FileCreationHostViewModel host) : base(host)
		{
			_scriptDirectoryPath = host.DirectoryPath;
			ScriptTemplates = host.ScriptTemplates.GetTemplates();
			_selectedScriptTemplate = ScriptTemplates.FirstOrDefault();
			_addScriptToProject = CanAddScriptToProject;
			host.SelectDirectoryCommand.WhereNotNull().Subscribe(path => ScriptDirectoryPath = path);
		}

		public IReadOnlyList<ScriptTemplate> ScriptTemplates { get; }

		public ScriptTemplate SelectedScriptTemplate
		{
			get => _selectedScriptTemplate;
			set => this.RaiseAndSetIfChanged(ref _selectedScriptTemplate, value);
		}

		public string ScriptName
		{
			get => _scriptName;
			set => this.RaiseAndSetIfChanged(ref _scriptName, value);
		}

		public string ScriptDirectoryPath
		{
			get => _scriptDirectoryPath;
			set
			{
				this.RaiseAndSetIfChanged(ref _scriptDirectoryPath, value);
				this.RaisePropertyChanged(nameof(IsTargetScriptOutsideOfProject));
			}
		}

		public bool CanAddScriptToProject => HostViewModel.ProjectPath != null;

		public bool AddScriptToProject
		{
			get => _addScriptToProject;
			set => this.RaiseAndSetIfChanged(ref _addScriptToProject, value);
		}

		/// <summary>A project holds only scripts under its folder.</summary>
		public bool IsTargetScriptOutsideOfProject => HostViewModel.ProjectPath is { } project &&
			!Path.GetFullPath(ScriptDirectoryPath ?? string.Empty).StartsWith(Path.GetDirectoryName(Path.GetFullPath(project))!, StringComparison.OrdinalIgnoreCase);

		public override string TargetPath => Path.Combine(ScriptDirectoryPath ?? string.Empty, (ScriptName ?? string.Empty) + StudioFiles.Extension);

		public override bool CanCreate => SelectedScriptTemplate != null && !string.IsNullOrWhiteSpace(ScriptName) && !string.IsNullOrWhiteSpace(ScriptDirectoryPath);

		public override string Create()
		{
			var path = HostViewModel.ScriptTemplates.CreateScript(SelectedScriptTemplate, TargetPath);
			if (AddScriptToProject && CanAddScriptToProject && !IsTargetScriptOutsideOfProject)
			{
				var project = new FileSaver(HostViewModel.ProjectPath).ReadProject(out var exception) ?? throw exception;
				project.AddFile(path);
				project.Save();
			}

			return path;
		}
	}

	public class NewProjectCreationTabViewModel : CreationTabViewModel
	{
		private string _projectName = "Project";
		private string _directoryPath;
		private ProjectTemplateViewModel _selectedProjectTemplate;

		public NewProjectCreationTabViewModel(FileCreationHostViewModel host) : base(host)
		{
			_directoryPath = host.DirectoryPath;
			ProjectTemplates = host.ProjectTemplates.GetTemplates().Select(t => new ProjectTemplateViewModel(t)).ToList();
			_selectedProjectTemplate = ProjectTemplates.FirstOrDefault();
			host.SelectDirectoryCommand.WhereNotNull().Subscribe(path => DirectoryPath = path);
		}

		public IReadOnlyList<ProjectTemplateViewModel> ProjectTemplates { get; }

		public ProjectTemplateViewModel SelectedProjectTemplate
		{
			get => _selectedProjectTemplate;
			set => this.RaiseAndSetIfChanged(ref _selectedProjectTemplate, value);
		}

		public string ProjectName
		{
			get => _projectName;
			set => this.RaiseAndSetIfChanged(ref _projectName, value);
		}

		public string DirectoryPath
		{
			get => _directoryPath;
			set => this.RaiseAndSetIfChanged(ref _directoryPath, value);
		}

		public override string TargetPath => Path.Combine(DirectoryPath ?? string.Empty, ProjectName ?? string.Empty);

		public override bool CanCreate => SelectedProjectTemplate != null && !string.IsNullOrWhiteSpace(ProjectName) && !string.IsNullOrWhiteSpace(DirectoryPath);

		public override string Create() => HostViewModel.ProjectTemplates.CreateProject(SelectedProjectTemplate.Model, DirectoryPath, ProjectName);
	}

	public class ProjectTemplateViewModel : ReactiveObject
	{
		public ProjectTemplateViewModel(ProjectTemplate model) => Model = model;

		public ProjectTemplate Model { get; }
	}

	/// <summary>Clones a git repository into ExportDirectory with the git command line; TextProgress shows git's progress.</summary>
	public class CloneRepositoryViewModel : FileCreationPageViewModel
	{
		private string _repositoryUrl = string.Empty;
		private string _exportDirectory;
		private string _textProgress = string.Empty;
		private readonly ObservableAsPropertyHelper<bool> _isCloning;
		private CancellationTokenSource? _cancellation;

		public CloneRepositoryViewModel(FileCreationHostViewModel host) : base(host)
		{
			_exportDirectory = host.DirectoryPath;
			CreateCommand = ReactiveCommand.CreateFromTask(CloneAsync,
				this.WhenAnyValue(x => x.RepositoryUrl, x => x.ExportDirectory, (url, dir) => !string.IsNullOrWhiteSpace(url) && !string.IsNullOrWhiteSpace(dir)));
			_isCloning = CreateCommand.IsExecuting.ToProperty(this, x => x.IsCloning);
			CancelCloneRepositoryCommand = ReactiveCommand.Create(() => _cancellation?.Cancel());
			host.SelectDirectoryCommand.WhereNotNull().Subscribe(path => ExportDirectory = path);
		}

		public override string UrlPathSegment => "clone";

		public string RepositoryUrl
		{
			get => _repositoryUrl;
			set => this.RaiseAndSetIfChanged(ref _repositoryUrl, value);
		}

		public string ExportDirectory
		{
			get => _exportDirectory;
			set => this.RaiseAndSetIfChanged(ref _exportDirectory, value);
		}

		public string TextProgress
		{
			get => _textProgress;
			private set => this.RaiseAndSetIfChanged(ref _textProgress, value);
		}

		public bool IsCloning => _isCloning.Value;

		public override ReactiveCommand<Unit, string> CreateCommand { get; }

		public ReactiveCommand<Unit, Unit> CancelCloneRepositoryCommand { get; }

		private async Task<string> CloneAsync()
		{
			_cancellation = new CancellationTokenSource();
			var name = Path.GetFileNameWithoutExtension(RepositoryUrl.TrimEnd('/'));
			var target = Path.Combine(ExportDirectory, name);
			var info = new ProcessStartInfo("git") { RedirectStandardError = true, UseShellExecute = false, CreateNoWindow = true };
			foreach (var argument in new[] { "clone", "--progress", RepositoryUrl, target })
				info.ArgumentList.Add(argument);

			using var process = Process.Start(info)!;
			process.ErrorDataReceived += (_, e) => { if (e.Data != null) TextProgress = e.Data; };
			process.BeginErrorReadLine();
			try
			{
				await process.WaitForExitAsync(_cancellation.Token);
			}
			catch (OperationCanceledException)
			{
				process.Kill(true);
				throw;
			}

			if (process.ExitCode != 0)
				throw new InvalidOperationException(TextProgress);
			return target;
		}
	}
}
