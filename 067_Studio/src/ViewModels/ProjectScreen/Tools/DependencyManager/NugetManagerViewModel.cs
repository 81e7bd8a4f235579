using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using NuGet.Protocol.Core.Types;
using ObsaNex.Assemblies;
using ObsaNex.Nuget;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.Models.DTO;
using Studio.Services.Models;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager
{
	/// <summary>
	/// The NuGet package manager of a project: browses the feed page by page (or lists the project's installed NuGet
	/// packages), shows the selected package's versions and details, installs or updates it with its dependencies once
	/// their licences are accepted, and removes it.
	/// </summary>
	public class NugetManagerViewModel : ReactiveObject
	{
		private const int PageSize = 25;

		private readonly INugetService _nugetService;
		private readonly INugetIconService _iconService;
		private readonly IAssemblyLoadContextService _assemblyLoadContextService;
		private readonly ObservableAsPropertyHelper<bool> _canInstallPackage;
		private readonly ObservableAsPropertyHelper<bool> _canUpdatePackage;
		private RobotizationProject? _project;
		private int _skip;
		private bool _hasMore;
		private string _search = string.Empty;
		private NugetManagerModel? _selectedNugetModel;
		private VersionInfo? _selectedVersion;
		private IReadOnlyList<VersionInfo> _versions = Array.Empty<VersionInfo>();
		private bool _isLoading;
		private bool _installedMode;
		private bool _canRetrySearch;
		private bool _isSelectedPackageInstalled;
		private bool _showLinkLicense;
		private string _loadingMessage = string.Empty;
		private string _title = string.Empty;
		private string? _description;
		private string _currentVersion = string.Empty;
		private string? _authors;
		private string? _license;
		private string? _projectUrl;
		private string? _tags;
		private Uri? _licenseUrl;
		private string _installedVersion = string.Empty;
		private IEnumerable<string> _packageDependencies = Array.Empty<string>();

		public NugetManagerViewModel(INugetService nugetService, INugetIconService iconService, IAssemblyLoadContextService assemblyLoadContextService)
		{
			_nugetService = nugetService;
			_iconService = iconService;
			_assemblyLoadContextService = assemblyLoadContextService;

			SelectSearch = ReactiveCommand.CreateFromTask(async () =>
			{
				InstalledMode = false;
				await LoadAsync(true);
				await SetSearchFocusInteraction.Handle(Unit.Default);
			});
			SelectInstalled = ReactiveCommand.CreateFromTask(async () =>
			{
				InstalledMode = true;
				await LoadAsync(true);
			});
			NextPage = ReactiveCommand.CreateFromTask(() => LoadAsync(false));
			RetrySearch = ReactiveCommand.CreateFromTask(() => LoadAsync(true), this.WhenAnyValue(x => x.CanRetrySearch));
			DownloadPackage = ReactiveCommand.CreateFromTask(InstallAsync,
				this.WhenAnyValue(x => x.SelectedVersion, x => x.IsLoading, (version, loading) => version != null && !loading));
			RemovePackage = ReactiveCommand.Create(Remove,
				this.WhenAnyValue(x => x.IsSelectedPackageInstalled, x => x.IsLoading, (installed, loading) => installed && !loading));

			_canInstallPackage = this.WhenAnyValue(x => x.IsSelectedPackageInstalled, x => x.SelectedVersion,
					(installed, version) => !installed && version != null)
				.ToProperty(this, x => x.CanInstallPackage);
			_canUpdatePackage = this.WhenAnyValue(x => x.IsSelectedPackageInstalled, x => x.SelectedVersion, x => x.InstalledVersion,
					(installed, version, installedVersion) => installed && version != null && version.Version.ToNormalizedString() != installedVersion)
				.ToProperty(this, x => x.CanUpdatePackage);

			// A new search text starts the list over once typing pauses.
			this.WhenAnyValue(x => x.Search)
				.Skip(1)
				.Throttle(TimeSpan.FromMilliseconds(500), RxApp.MainThreadScheduler)
				.SelectMany(_ => Observable.FromAsync(() => LoadAsync(true)))
				.Subscribe();
			this.WhenAnyValue(x => x.SelectedNugetModel)
				.WhereNotNull()
				.SelectMany(model => Observable.FromAsync(() => SelectPackageAsync(model)))
				.Subscribe();
			this.WhenAnyValue(x => x.SelectedVersion)
				.WhereNotNull()
				.SelectMany(version => Observable.FromAsync(() => ShowDetailsAsync(version)))
				.Subscribe();
		}

		public ObservableCollection<NugetManagerModel> NugetManagerModels { get; } = new();

		public string Search { get => _search; set => this.RaiseAndSetIfChanged(ref _search, value); }

		public NugetManagerModel? SelectedNugetModel { get => _selectedNugetModel; set => this.RaiseAndSetIfChanged(ref _selectedNugetModel, value); }

		public VersionInfo? SelectedVersion { get => _selectedVersion; set => this.RaiseAndSetIfChanged(ref _selectedVersion, value); }

		public IReadOnlyList<VersionInfo> Versions { get => _versions; private set => this.RaiseAndSetIfChanged(ref _versions, value); }

		public bool IsLoading { get => _isLoading; private set => this.RaiseAndSetIfChanged(ref _isLoading, value); }

		public bool InstalledMode { get => _installedMode; private set => this.RaiseAndSetIfChanged(ref _installedMode, value); }

		public bool CanRetrySearch { get => _canRetrySearch; private set => this.RaiseAndSetIfChanged(ref _canRetrySearch, value); }

		public bool IsSelectedPackageInstalled { get => _isSelectedPackageInstalled; private set => this.RaiseAndSetIfChanged(ref _isSelectedPackageInstalled, value); }

		public bool CanInstallPackage => _canInstallPackage.Value;

		public bool CanUpdatePackage => _canUpdatePackage.Value;

		public bool ShowLinkLicense { get => _showLinkLicense; private set => this.RaiseAndSetIfChanged(ref _showLinkLicense, value); }

		public string LoadingMessage { get => _loadingMessage; private set => this.RaiseAndSetIfChanged(ref _loadingMessage, value); }

		public string Title { get => _title; private set => this.RaiseAndSetIfChanged(ref _title, value); }

		public string? Description { get => _description; private set => this.RaiseAndSetIfChanged(ref _description, value); }

		public string CurrentVersion { get => _currentVersion; private set => this.RaiseAndSetIfChanged(ref _currentVersion, value); }

		public string? Authors { get => _authors; private set => this.RaiseAndSetIfChanged(ref _authors, value); }

		public string? License { get => _license; private set => this.RaiseAndSetIfChanged(ref _license, value); }

		public string? ProjectUrl { get => _projectUrl; private set => this.RaiseAndSetIfChanged(ref _projectUrl, value); }

		public string? Tags { get => _tags; private set => this.RaiseAndSetIfChanged(ref _tags, value); }

		public Uri? LicenseUrl { get => _licenseUrl; private set => this.RaiseAndSetIfChanged(ref _licenseUrl, value); }

		public string InstalledVersion { get => _installedVersion; private set => this.RaiseAndSetIfChanged(ref _installedVersion, value); }

		public IEnumerable<string> PackageDependencies { get => _packageDependencies; private set => this.RaiseAndSetIfChanged(ref _packageDependencies, value); }

		public ReactiveCommand<Unit, Unit> SelectSearch { get; }

		public ReactiveCommand<Unit, Unit> SelectInstalled { get; }

		public ReactiveCommand<Unit, Unit> NextPage { get; }

		public ReactiveCommand<Unit, Unit> RetrySearch { get; }

		public ReactiveCommand<Unit, Unit> DownloadPackage { get; }

		public ReactiveCommand<Unit, Unit> RemovePackage { get; }

		/// <summary>Input: (title, message).</summary>
		public Interaction<(string, string), Unit> ShowErrorInteraction { get; } = new();

		/// <summary>Output: whether the user accepted every licence.</summary>
		public Interaction<List<NugetLicenseConfirmModel>, bool> ConfirmLicensesInteraction { get; } = new();

		/// <summary>Input: the version to select (empty for the first); output: the version selected.</summary>
		public Interaction<string, string> SelectVersionInteraction { get; } = new();

		/// <summary>Output: whether the installed package is to be replaced.</summary>
		public Interaction<Unit, bool> ErrorDuplicateInstallInteraction { get; } = new();

		public Interaction<Unit, Unit> SetSearchFocusInteraction { get; } = new();

		public void SetRobotizationProject(RobotizationProject project) => _project = project;

		private ProjectDependency? Installed(string id) =>
			_project?.Dependencies.FirstOrDefault(d => string.IsNullOrEmpty(d.MasterUrl) && string.Equals(d.Id, id, StringComparison.OrdinalIgnoreCase));

		private async Task LoadAsync(bool reset)
		{
			if (IsLoading || (!reset && (InstalledMode || !_hasMore)))
				return;

			IsLoading = true;
			CanRetrySearch = false;
			LoadingMessage = UIElements.NugetManagerWindow_Indicator_Loading;
			try
			{
				if (reset)
				{
					NugetManagerModels.Clear();
					_skip = 0;
				}

				var found = new List<IPackageSearchMetadata>();
				if (InstalledMode)
				{
					foreach (var dependency in _project?.Dependencies.Where(d => string.IsNullOrEmpty(d.MasterUrl)) ?? Enumerable.Empty<ProjectDependency>())
					{
						if (dependency.Id.Contains(Search ?? string.Empty, StringComparison.OrdinalIgnoreCase)
							&& await _nugetService.GetMetadataAsync(dependency.Id, dependency.Version) is { } metadata)
							found.Add(metadata);
					}

					_hasMore = false;
				}
				else
				{
					found.AddRange(await _nugetService.SearchAsync(Search, _skip, PageSize));
					_skip += found.Count;
					_hasMore = found.Count == PageSize;
				}

				foreach (var metadata in found)
					NugetManagerModels.Add(new NugetManagerModel(metadata, await _iconService.GetIconAsync(metadata)));
			}
			catch (Exception ex)
			{
				CanRetrySearch = true;
				await ShowErrorInteraction.Handle((UIElements.NugetManagerWindow_Title, ex.Message));
			}
			finally
			{
				IsLoading = false;
			}
		}

		private async Task SelectPackageAsync(NugetManagerModel model)
		{
			try
			{
				var installed = Installed(model.Id);
				IsSelectedPackageInstalled = installed != null;
				InstalledVersion = installed?.Version ?? string.Empty;
				Versions = await _nugetService.GetVersionsAsync(model.Id);
				await SelectVersionInteraction.Handle(installed?.Version ?? model.Version);
			}
			catch (Exception ex)
			{
				await ShowErrorInteraction.Handle((UIElements.NugetManagerWindow_Title, ex.Message));
			}
		}

		private async Task ShowDetailsAsync(VersionInfo version)
		{
			if (SelectedNugetModel == null)
				return;
			try
			{
				var metadata = await _nugetService.GetMetadataAsync(SelectedNugetModel.Id, version.Version.ToNormalizedString());
				if (metadata == null)
					return;
				Title = string.IsNullOrEmpty(metadata.Title) ? metadata.Identity.Id : metadata.Title;
				Description = metadata.Description;
				CurrentVersion = metadata.Identity.Version.ToNormalizedString();
				Authors = metadata.Authors;
				License = metadata.LicenseMetadata?.License ?? metadata.LicenseUrl?.ToString();
				LicenseUrl = metadata.LicenseUrl;
				ShowLinkLicense = metadata.LicenseUrl != null;
				ProjectUrl = metadata.ProjectUrl?.ToString();
				Tags = metadata.Tags;
				PackageDependencies = metadata.DependencySets
					.SelectMany(group => group.Packages.Select(package => $"{group.TargetFramework.GetShortFolderName()}: {package}"))
					.ToList();
			}
			catch (Exception ex)
			{
				await ShowErrorInteraction.Handle((UIElements.NugetManagerWindow_Title, ex.Message));
			}
		}

		private async Task InstallAsync()
		{
			if (_project == null || SelectedNugetModel == null || SelectedVersion == null)
				return;

			var id = SelectedNugetModel.Id;
			var version = SelectedVersion.Version.ToNormalizedString();
			if (Installed(id) != null && !await ErrorDuplicateInstallInteraction.Handle(Unit.Default))
				return;

			IsLoading = true;
			LoadingMessage = UIElements.NugetManagerWindow_Indicator_Installing;
			try
			{
				var packages = await _nugetService.ResolvePackagesAsync(id, version);
				var licenses = packages.Where(p => p.RequireLicenseAcceptance)
					.Select(p => new NugetLicenseConfirmModel { PackageId = p.Identity.Id, LicenseUrl = p.LicenseUrl })
					.ToList();
				if (licenses.Count > 0 && !await ConfirmLicensesInteraction.Handle(licenses))
					return;

				await _nugetService.InstallAsync(_project, id, version);
				_assemblyLoadContextService.RefreshReferenceCache();
				IsSelectedPackageInstalled = true;
				InstalledVersion = version;
			}
			catch (Exception ex)
			{
				await ShowErrorInteraction.Handle((UIElements.NugetManagerWindow_Title, ex.Message));
			}
			finally
			{
				IsLoading = false;
			}
		}

		private void Remove()
		{
			if (_project == null || SelectedNugetModel == null)
				return;

			var model = SelectedNugetModel;
			_project.Dependencies.RemoveAll(d => string.IsNullOrEmpty(d.MasterUrl) && string.Equals(d.Id, model.Id, StringComparison.OrdinalIgnoreCase));
			_project.Save();
			IsSelectedPackageInstalled = false;
			InstalledVersion = string.Empty;
			if (InstalledMode)
				NugetManagerModels.Remove(model);
		}
	}
}
