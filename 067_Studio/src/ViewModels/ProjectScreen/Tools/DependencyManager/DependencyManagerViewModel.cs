using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ObsaNex.Assemblies;
using ObsaNex.Nuget;
using ReactiveUI;
using Splat;
using Studio.Assistive;
using Studio.MasterServer;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager
{
	/// <summary>
	/// The project's packages from the Master's dependency storage: lists those the project uses, fetches the list
	/// of packages and versions the Master holds (GET api/Dependencies), downloads a chosen version into the local
	/// dependency cache and the project, and removes one from the project.
	/// </summary>
	public class DependencyManagerViewModel : ReactiveObject
	{
		private const string DependencyListLink = "/api/Dependencies";

		private readonly ILocalDependencyService _localDependencyService;
		private readonly IAssemblyLoadContextService _assemblyLoadContextService;
		private RobotizationProject? _project;
		private DependencyManagerModel? _selectedDependency;
		private string? _selectedVersion;
		private string _statusText = string.Empty;

		/// <param name="roslynPadHostProvider">Not needed here: the editor host reads the references that RefreshReferenceCache renews.</param>
		public DependencyManagerViewModel(ILocalDependencyService localDependencyService, IRoslynPadHostProvider roslynPadHostProvider,
			IAssemblyLoadContextService assemblyLoadContextService)
		{
			_localDependencyService = localDependencyService;
			_assemblyLoadContextService = assemblyLoadContextService;
			UpdateDependencyListFromMaster = ReactiveCommand.CreateFromTask(UpdateListAsync);
			DownloadDependencyFromMaster = ReactiveCommand.CreateFromTask(DownloadAsync,
				this.WhenAnyValue(x => x.SelectedDependency, x => x.SelectedVersion, (dependency, version) => dependency != null && !string.IsNullOrEmpty(version)));
		}

		public ObservableCollection<DependencyManagerModel> Dependencies { get; } = new();

		public DependencyManagerModel? SelectedDependency { get => _selectedDependency; set => this.RaiseAndSetIfChanged(ref _selectedDependency, value); }

		public string? SelectedVersion { get => _selectedVersion; set => this.RaiseAndSetIfChanged(ref _selectedVersion, value); }

		public string StatusText { get => _statusText; set => this.RaiseAndSetIfChanged(ref _statusText, value); }

		public ReactiveCommand<Unit, Unit> UpdateDependencyListFromMaster { get; }

		public ReactiveCommand<Unit, Unit> DownloadDependencyFromMaster { get; }

		public Interaction<Unit, Unit> UpdateSelectIndex { get; } = new();

		public Interaction<DependencyManagerModel, Unit> RefreshSelectInteraction { get; } = new();

		/// <summary>Output: whether the version the project has is to be replaced.</summary>
		public Interaction<Unit, bool> ErrorDuplicateInstallInteraction { get; } = new();

		/// <summary>The Master's dependency storage could not be read.</summary>
		public Interaction<Unit, Unit> ErrorMaterStorageInteraction { get; } = new();

		public void SetRobotizationProject(RobotizationProject project)
		{
			_project = project;
			Dependencies.Clear();
			foreach (var dependency in MasterDependencies())
				Dependencies.Add(new DependencyManagerModel { Name = dependency.Name, CurrentVersion = dependency.Version, Versions = { dependency.Version } });
		}

		public void RemoveDependencyImpl(string name)
		{
			if (_project == null)
				return;

			_project.Dependencies.RemoveAll(d => !string.IsNullOrEmpty(d.MasterUrl) && d.Name == name);
			_project.Save();
			var model = Dependencies.FirstOrDefault(d => d.Name == name);
			if (model != null)
				Dependencies.Remove(model);
		}

		private IEnumerable<ProjectDependency> MasterDependencies() =>
			_project?.Dependencies.Where(d => !string.IsNullOrEmpty(d.MasterUrl)) ?? Enumerable.Empty<ProjectDependency>();

		private async Task UpdateListAsync()
		{
			List<DependencyManagerModel>? fromMaster = null;
			try
			{
				var http = Locator.Current.GetService<IHttpClientService>();
				await using var stream = http == null ? null : await http.DownloadFileStreamAsync(DependencyListLink, true);
				if (stream != null)
					fromMaster = await JsonSerializer.DeserializeAsync<List<DependencyManagerModel>>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
			}
			catch (Exception ex) when (ex is InvalidOperationException or JsonException)
			{
				StatusText = ex.Message;
			}

			if (fromMaster == null)
			{
				await ErrorMaterStorageInteraction.Handle(Unit.Default);
				return;
			}

			var selectedName = SelectedDependency?.Name;
			Dependencies.Clear();
			foreach (var model in fromMaster)
			{
				model.CurrentVersion = MasterDependencies().FirstOrDefault(d => d.Name == model.Name)?.Version ?? string.Empty;
				Dependencies.Add(model);
			}

			if (Dependencies.FirstOrDefault(d => d.Name == selectedName) is { } selected)
			{
				await RefreshSelectInteraction.Handle(selected);
				await UpdateSelectIndex.Handle(Unit.Default);
			}
		}

		private async Task DownloadAsync()
		{
			if (_project == null || SelectedDependency == null || string.IsNullOrEmpty(SelectedVersion))
				return;

			var model = SelectedDependency;
			var version = SelectedVersion;
			if (MasterDependencies().Any(d => d.Name == model.Name) && !await ErrorDuplicateInstallInteraction.Handle(Unit.Default))
				return;

			var dependency = new ProjectDependency
			{
				Id = model.Name,
				Name = model.Name,
				Version = version,
				FileName = _localDependencyService.GetFileName(model.Name, version),
				MasterUrl = UserConnection.Instance.ServerAddress,
			};
			try
			{
				// Fetches it into the cache (from the Master, since MasterUrl is set) and loads it.
				var single = new RobotizationProject(_project.FilePath) { Dependencies = { dependency } };
				await _localDependencyService.ExternalNugetLoadingAsync(single);
			}
			catch (Exception ex)
			{
				StatusText = ex.Message;
				await ErrorMaterStorageInteraction.Handle(Unit.Default);
				return;
			}

			_project.Dependencies.RemoveAll(d => !string.IsNullOrEmpty(d.MasterUrl) && d.Name == model.Name);
			_project.Dependencies.Add(dependency);
			_project.Save();
			_assemblyLoadContextService.RefreshReferenceCache();
			model.CurrentVersion = version;
			StatusText = string.Empty;
			await RefreshSelectInteraction.Handle(model);
		}
	}
}
