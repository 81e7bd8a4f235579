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
using Studio.Project;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using VALVINOR.Master.Enum;
using VALVINOR.Master.Projects;
using VALVINOR.Master.Templates;

namespace Studio.ViewModels.Creation
{
	/// <summary>
	/// A tab that creates from what the Master server holds: ReloadCommand fetches the list (when connected) and
	/// NameFilter narrows Items by name. A failed fetch is shown through MessageInteractions.Error.
	/// </summary>
	public abstract class MasterImportCreationTabViewModel<TItem> : CreationTabViewModel
	{
		private IReadOnlyList<TItem> _all = Array.Empty<TItem>();
		private IReadOnlyList<TItem> _items = Array.Empty<TItem>();
		private string _nameFilter = string.Empty;
		private bool _isConnectedToMaster;

		protected MasterImportCreationTabViewModel(FileCreationHostViewModel host, IMasterProjects master) : base(host)
		{
			Master = master;
			ReloadCommand = ReactiveCommand.CreateFromTask(ReloadAsync);
			ReloadCommand.ThrownExceptions.SelectMany(MessageInteractions.Error.Handle).Subscribe();
			this.WhenAnyValue(x => x.NameFilter).Subscribe(_ => Items = Filter());
			ReloadCommand.Execute().Subscribe(_ => { }, _ => { });
		}

		protected IMasterProjects Master { get; }

		public string NameFilter
		{
			get => _nameFilter;
			set => this.RaiseAndSetIfChanged(ref _nameFilter, value);
		}

		public bool IsConnectedToMaster
		{
			get => _isConnectedToMaster;
			private set => this.RaiseAndSetIfChanged(ref _isConnectedToMaster, value);
		}

		public ReactiveCommand<Unit, Unit> ReloadCommand { get; }

		protected IReadOnlyList<TItem> Items
		{
			get => _items;
			private set
			{
				_items = value;
				this.RaisePropertyChanged(ItemsPropertyName);
			}
		}

		/// <summary>The name the view binds the list under.</summary>
		protected abstract string ItemsPropertyName { get; }

		protected abstract string NameOf(TItem item);

		protected abstract Task<IReadOnlyList<TItem>> LoadAsync();

		private async Task ReloadAsync()
		{
			IsConnectedToMaster = Master?.Status == ConnectionStatus.Connected;
			_all = IsConnectedToMaster ? await LoadAsync() : Array.Empty<TItem>();
			Items = Filter();
		}

		private IReadOnlyList<TItem> Filter() =>
			string.IsNullOrWhiteSpace(NameFilter)
				? _all
				: _all.Where(item => NameOf(item)?.Contains(NameFilter, StringComparison.OrdinalIgnoreCase) == true).ToList();

		/// <summary>Unpacks a zip archive into the folder (created when missing).</summary>
		protected static void Extract(byte[] zip, string directory)
		{
			Directory.CreateDirectory(directory);
			using var stream = new MemoryStream(zip);
			ZipFile.ExtractToDirectory(stream, directory, false);
		}

		/// <summary>The project file the folder holds (the first project file that reads as a project).</summary>
		protected static RobotizationProject FindProject(string directory) =>
			Directory.GetFiles(directory, "*" + StudioFiles.ProjectExtension, SearchOption.AllDirectories)
				.Select(f => new FileSaver(f).ReadProject(out _))
				.FirstOrDefault(p => p != null)
			?? throw new InvalidDataException(directory);
	}

	/// <summary>A Master import tab that creates a project in DirectoryPath\(the selected item's name).</summary>
	public abstract class MasterProjectImportCreationTabViewModel<TItem> : MasterImportCreationTabViewModel<TItem> where TItem : class
	{
		private string _directoryPath;
		private TItem _selectedProject;

		protected MasterProjectImportCreationTabViewModel(FileCreationHostViewModel host, IMasterProjects master) : base(host, master)
		{
			_directoryPath = host.DirectoryPath;
			host.SelectDirectoryCommand.WhereNotNull().Subscribe(path => DirectoryPath = path);
		}

		public IReadOnlyList<TItem> Projects => Items;

		public TItem SelectedProject
		{
			get => _selectedProject;
			set => this.RaiseAndSetIfChanged(ref _selectedProject, value);
		}

		public string DirectoryPath
		{
			get => _directoryPath;
			set => this.RaiseAndSetIfChanged(ref _directoryPath, value);
		}

		protected override string ItemsPropertyName => nameof(Projects);

		public override string TargetPath => Path.Combine(DirectoryPath ?? string.Empty, SelectedProject == null ? string.Empty : NameOf(SelectedProject) ?? string.Empty);

		public override bool CanCreate => SelectedProject != null && !string.IsNullOrWhiteSpace(DirectoryPath);
	}

	/// <summary>Downloads a project (its active version) from the Master server into DirectoryPath\name.</summary>
	public class ImportProjectCreationTabViewModel : MasterProjectImportCreationTabViewModel<IProjectInfo>
	{
		public ImportProjectCreationTabViewModel(FileCreationHostViewModel host, IMasterProjects master) : base(host, master)
		{
		}

		protected override string NameOf(IProjectInfo item) => item.Name;

		protected override Task<IReadOnlyList<IProjectInfo>> LoadAsync() => Master.GetProjectsAsync();

		public override string Create()
		{
			var project = SelectedProject;
			var version = project.ProjectVersions.FirstOrDefault(v => v.Id == project.ActiveVersionId)
				?? project.ProjectVersions.Last();
			var file = Master.GetProjectFileInfoAsync(project.Id, version.Version.ToString()).GetAwaiter().GetResult();
			Extract(file.CompressedContent, TargetPath);
			return FindProject(TargetPath).FilePath;
		}
	}

	/// <summary>Creates a project in DirectoryPath\template name from a project template kept on the Master server.</summary>
	public class ImportProjectTemplateCreationTabViewModel : MasterProjectImportCreationTabViewModel<ITemplateInfo>
	{
		public ImportProjectTemplateCreationTabViewModel(FileCreationHostViewModel host, IMasterProjects master) : base(host, master)
		{
		}

		protected override string NameOf(ITemplateInfo item) => item.Name;

		protected override Task<IReadOnlyList<ITemplateInfo>> LoadAsync() => Master.GetTemplatesAsync(TemplateType.Project);

		public override string Create()
		{
			var file = Master.DownloadTemplate(SelectedProject.Id, ActiveVersion(SelectedProject)).GetAwaiter().GetResult();
			Extract(file.ZipCompressedContent, TargetPath);
			var project = FindProject(TargetPath);
			project.Name = SelectedProject.Name;
			project.RenameProjectFile(SelectedProject.Name);
			project.Save();
			return project.FilePath;
		}

		internal static string ActiveVersion(ITemplateInfo template) =>
			(template.TemplateVersions.FirstOrDefault(v => v.Id == template.ActiveVersionId) ?? template.TemplateVersions.Last()).Version.ToString();
	}

	/// <summary>Creates the script ScriptDirectoryPath\ScriptName from a script template kept on the Master server.</summary>
	public class ImportScriptTemplateCreationTabViewModel : MasterImportCreationTabViewModel<ITemplateInfo>
	{
		private string _scriptName = "Script";
		private string _scriptDirectoryPath;
		private ITemplateInfo _selectedScriptTemplate;

		public ImportScriptTemplateCreationTabViewModel(FileCreationHostViewModel host, IMasterProjects master) : base(host, master)
		{
			_scriptDirectoryPath = host.DirectoryPath;
			host.SelectDirectoryCommand.WhereNotNull().Subscribe(path => ScriptDirectoryPath = path);
		}

		public IReadOnlyList<ITemplateInfo> Templates => Items;

		public ITemplateInfo SelectedScriptTemplate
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
			set => this.RaiseAndSetIfChanged(ref _scriptDirectoryPath, value);
		}

		protected override string ItemsPropertyName => nameof(Templates);

		protected override string NameOf(ITemplateInfo item) => item.Name;

		protected override Task<IReadOnlyList<ITemplateInfo>> LoadAsync() => Master.GetTemplatesAsync(TemplateType.Script);

		public override string TargetPath => Path.Combine(ScriptDirectoryPath ?? string.Empty, (ScriptName ?? string.Empty) + StudioFiles.Extension);

		public override bool CanCreate => SelectedScriptTemplate != null && !string.IsNullOrWhiteSpace(ScriptName) && !string.IsNullOrWhiteSpace(ScriptDirectoryPath);

		/// <summary>The template's archive is unpacked to a temporary folder; its script is the template.</summary>
		public override string Create()
		{
			var template = SelectedScriptTemplate;
			var file = Master.DownloadTemplate(template.Id, ImportProjectTemplateCreationTabViewModel.ActiveVersion(template)).GetAwaiter().GetResult();
			var temporary = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				Extract(file.ZipCompressedContent, temporary);
				var script = Directory.GetFiles(temporary, "*" + StudioFiles.Extension, SearchOption.AllDirectories).FirstOrDefault()
					?? throw new InvalidDataException(template.Name);
				return HostViewModel.ScriptTemplates.CreateScript(new ScriptTemplate(template.Name, template.Description, script), TargetPath);
			}
			finally
			{
				Directory.Delete(temporary, true);
			}
		}
	}
}
