using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Studio.Project;
using VALVINOR.Logic;
using VALVINOR.Master.Projects;
using VALVINOR.Master.Templates;

namespace Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate
{
	/// <summary>
	/// Saves the active script, or the open project, as a user template: into the local templates folder (the one the
	/// creation pages list) or to the Master, as a new template or a new version of the one with that name. Both
	/// template dialogs (the feature-flagged pair) build on it.
	/// </summary>
	public abstract class CreateUserTemplateViewModelBase : ReactiveObject, ICreateUserTemplateViewModel
	{
		private readonly IMasterProjects _masterProjects;
		private readonly RobotizationProject? _project;
		private string _name = string.Empty;
		private string _description = string.Empty;
		private string _version = "1.0.0";
		private bool _isNameCorrect = true;
		private bool _isActual = true;
		private bool _isFilesHaveErrors;
		private bool? _isAddScriptFile;
		private IEnumerable<string>? _otherFilePaths;
		private ITemplateInfo? _selectedTemplate;
		private IReadOnlyList<ITemplateInfo>? _userScriptTemplateFromMaster;
		private IReadOnlyList<ITemplateInfo>? _userProjectTemplateFromMaster;
		private readonly ObservableAsPropertyHelper<bool> _isVersionCorrect;

		protected CreateUserTemplateViewModelBase(IMasterProjects masterProjects, RobotizationProject? project, string? scriptFilePath)
		{
			_masterProjects = masterProjects;
			_project = project;
			ScriptFilePath = scriptFilePath ?? string.Empty;
			StartExplorerPath = Path.GetDirectoryName(project?.FilePath ?? ScriptFilePath) ?? string.Empty;
			TextErrorInvalidChartsPath = string.Join(" ", InvalidChartsPath.Where(c => !char.IsControl(c)));

			_isVersionCorrect = this.WhenAnyValue(x => x.Version).Select(v => System.Version.TryParse(v, out _)).ToProperty(this, x => x.IsVersionCorrect);
			LoadTemplatesFromMaster = ReactiveCommand.CreateFromTask(async () =>
			{
				UserScriptTemplateFromMaster = await _masterProjects.GetTemplatesAsync(TemplateType.Script);
				UserProjectTemplateFromMaster = await _masterProjects.GetTemplatesAsync(TemplateType.Project);
			});
			SelectFilePathCommand = ReactiveCommand.CreateFromObservable(() => ShowDialogGetFilesInteraction.Handle(Unit.Default)
				.Where(paths => paths != null)
				.Do(paths => OtherFilePaths = (OtherFilePaths ?? Enumerable.Empty<string>()).Where(p => !string.IsNullOrEmpty(p)).Concat(paths).Distinct().ToArray())
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default));
			ApplyCommand = ReactiveCommand.CreateFromTask(ApplyAsync, this.WhenAnyValue(x => x.Name, x => x.IsNameCorrect, x => x.IsFilesHaveErrors, x => x.IsAddScriptFile,
				(name, nameCorrect, filesWrong, scriptAdded) => !string.IsNullOrWhiteSpace(name) && nameCorrect && !filesWrong && scriptAdded != true));
			LoadTemplatesFromMaster.ThrownExceptions.Merge(ApplyCommand.ThrownExceptions)
				.Subscribe(ex => NLog.LogManager.GetCurrentClassLogger().Error(ex));
		}

		public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

		public string Description { get => _description; set => this.RaiseAndSetIfChanged(ref _description, value); }

		public string Version { get => _version; set => this.RaiseAndSetIfChanged(ref _version, value); }

		public bool IsVersionCorrect => _isVersionCorrect.Value;

		public bool IsNameCorrect { get => _isNameCorrect; set => this.RaiseAndSetIfChanged(ref _isNameCorrect, value); }

		public char[] InvalidChartsPath { get; } = Path.GetInvalidFileNameChars();

		public string TextErrorInvalidChartsPath { get; }

		public bool IsActual { get => _isActual; set => this.RaiseAndSetIfChanged(ref _isActual, value); }

		public IEnumerable<string>? OtherFilePaths { get => _otherFilePaths; set => this.RaiseAndSetIfChanged(ref _otherFilePaths, value); }

		public bool IsFilesHaveErrors { get => _isFilesHaveErrors; set => this.RaiseAndSetIfChanged(ref _isFilesHaveErrors, value); }

		/// <summary>Whether the script itself is among the other files (null while there are none).</summary>
		public bool? IsAddScriptFile { get => _isAddScriptFile; set => this.RaiseAndSetIfChanged(ref _isAddScriptFile, value); }

		public string ScriptFilePath { get; }

		public string StartExplorerPath { get; }

		public bool HaveProject => _project != null;

		public ITemplateInfo? SelectedTemplate { get => _selectedTemplate; set => this.RaiseAndSetIfChanged(ref _selectedTemplate, value); }

		public IReadOnlyList<ITemplateInfo>? UserScriptTemplateFromMaster
		{
			get => _userScriptTemplateFromMaster;
			private set => this.RaiseAndSetIfChanged(ref _userScriptTemplateFromMaster, value);
		}

		public IReadOnlyList<ITemplateInfo>? UserProjectTemplateFromMaster
		{
			get => _userProjectTemplateFromMaster;
			private set => this.RaiseAndSetIfChanged(ref _userProjectTemplateFromMaster, value);
		}

		/// <summary>Output: true once the template is saved.</summary>
		public ReactiveCommand<Unit, bool> ApplyCommand { get; }

		public ReactiveCommand<Unit, Unit> SelectFilePathCommand { get; }

		public ReactiveCommand<Unit, Unit> LoadTemplatesFromMaster { get; }

		/// <summary>Output: the chosen files, null when cancelled.</summary>
		public Interaction<Unit, IEnumerable<string>> ShowDialogGetFilesInteraction { get; } = new();

		/// <summary>Output: whether the template of the same name is to be replaced.</summary>
		public Interaction<Unit, bool> ConfirmOverwriteInteraction { get; } = new();

		protected abstract bool SaveScript { get; }

		protected abstract bool SaveToMaster { get; }

		private async Task<bool> ApplyAsync()
		{
			if (SaveScript ? !File.Exists(ScriptFilePath) : _project == null)
				return false;
			return SaveToMaster ? await UploadAsync() : await SaveLocallyAsync();
		}

		private async Task<bool> SaveLocallyAsync()
		{
			if (SaveScript)
			{
				var target = Path.Combine(StudioFiles.TemplatesRoot, "Scripts", Name + StudioFiles.Extension);
				if (File.Exists(target) && !await ConfirmOverwriteInteraction.Handle(Unit.Default))
					return false;
				Directory.CreateDirectory(Path.GetDirectoryName(target)!);
				File.Copy(ScriptFilePath, target, true);
				return true;
			}

			var folder = Path.Combine(StudioFiles.TemplatesRoot, "Projects", Name);
			if (Directory.Exists(folder))
			{
				if (!await ConfirmOverwriteInteraction.Handle(Unit.Default))
					return false;
				Directory.Delete(folder, true);
			}

			var source = Path.GetDirectoryName(_project!.FilePath)!;
			foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				var target = Path.Combine(folder, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target)!);
				File.Copy(file, target);
			}

			return true;
		}

		private async Task<bool> UploadAsync()
		{
			var existing = (SaveScript ? UserScriptTemplateFromMaster : UserProjectTemplateFromMaster)?.FirstOrDefault(t => t.Name == Name)
				?? (SelectedTemplate?.Name == Name ? SelectedTemplate : null);
			if (existing != null && !await ConfirmOverwriteInteraction.Handle(Unit.Default))
				return false;

			var fileName = Name + ".zip";
			var archive = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
			try
			{
				using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
				{
					if (SaveScript)
					{
						foreach (var file in new[] { ScriptFilePath }.Concat(OtherFilePaths ?? Enumerable.Empty<string>()).Where(File.Exists).Distinct())
							zip.CreateEntryFromFile(file, Path.GetFileName(file));
					}
					else
					{
						var source = Path.GetDirectoryName(_project!.FilePath)!;
						foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
							zip.CreateEntryFromFile(file, Path.GetRelativePath(source, file).Replace('\\', '/'));
					}
				}

				if (existing != null)
					await _masterProjects.UploadTemplateVersionAsync(archive, existing.Id, fileName, Version, Description, IsActual);
				else
					await _masterProjects.UploadTemplateAsync(archive, fileName, Name, SaveScript ? TemplateType.Script : TemplateType.Project, Description, Version);
				return true;
			}
			finally
			{
				File.Delete(archive);
			}
		}
	}
}
