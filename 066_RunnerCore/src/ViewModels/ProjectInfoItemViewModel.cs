/*
 * Lists one project from a master connection and downloads it on request. ReloadProjectCommand
 * runs DownloadMasterProject. That method fetches the project's metadata and checks whether the
 * master now marks a different version as actual. It then fetches the project file for the chosen
 * version and stores it as MasterTaskInfo. DownloadStatus, AdditionalInfoText,
 * ActualVersionAndDate and IsVisibleUpdatedVersionText report progress to the view, and
 * ProjectInfoItemChanged fires only after a successful download. When a newer version is adopted,
 * the wrapped ProjectInfoItem is changed in place, so later display and downloads use that
 * version.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Threading.Tasks;
using Core.Master.Projects;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Localization;
using Runner.Core.Models.Statuses;
using Runner.Core.Services;
using Runner.Core.Contacts.Tasks;
using Splat;

namespace Runner.Core.ViewModels;

public class ProjectInfoItemViewModel : ViewModelBase, IActivatableViewModel
{
	private readonly Models.ProjectInfoItem _projectInfoItem;

	private readonly IRunnerConnectionsService _runnerConnectionsService;

	private Guid _masterConnectionId = Guid.Empty;

	private string _masterConnectionName = string.Empty;

	private bool _newProject = true;

	public string Name => _projectInfoItem.Name;

	public string Id => _projectInfoItem.Id;

	[Reactive]
	public string? ActualVersionAndDate { get; set; }

	[Reactive]
	public ProjectDownloadStatus DownloadStatus { get; set; }

	/// <summary>
	/// Not reactive, and set only by a successful download, so read it from a
	/// ProjectInfoItemChanged handler rather than by binding.
	/// </summary>
	public MasterTaskInfo? MasterTaskInfo { get; private set; }

	[Reactive]
	public string? AdditionalInfoText { get; set; }

	[Reactive]
	public bool IsVisible { get; set; }

	[Reactive]
	public bool IsVisibleUpdatedVersionText { get; set; }

	public ReactiveCommand<Unit, Unit> ReloadProjectCommand { get; }

	public ViewModelActivator Activator { get; }

	/// <summary>
	/// The bool argument is true only for the first successful download of an item that started as
	/// NotDownloaded.
	/// </summary>
	public event EventHandler<bool>? ProjectInfoItemChanged;

	/// <summary>
	/// The connection id and name are kept only to be copied into MasterTaskInfo, and the
	/// connections service comes from the Splat locator.
	/// </summary>
	public ProjectInfoItemViewModel(Models.ProjectInfoItem projectInfoItem, Guid masterConnectionId, string masterConnectionName, ProjectDownloadStatus status)
	{
		IsVisible = true;
		Activator = new ViewModelActivator();
		_projectInfoItem = projectInfoItem;
		_masterConnectionId = masterConnectionId;
		_masterConnectionName = masterConnectionName;
		DownloadStatus = status;
		_runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();
		// A project counts as new only while it has no local copy; after the first successful
		// download it is no longer new.
		_newProject = DownloadStatus == ProjectDownloadStatus.NotDownloaded;
		// Only OutdatedVersion gets an initial note; every other status leaves AdditionalInfoText
		// null until a download runs.
		if (DownloadStatus == ProjectDownloadStatus.OutdatedVersion)
		{
			AdditionalInfoText = Resources.ProjectInfoItem_Additionallnfo_OutdatedVersion;
		}
		// No can-execute observable is passed, so the command is enabled whenever it is not
		// already running, and its results are delivered on the UI scheduler.
		ReloadProjectCommand = ReactiveCommand.CreateFromTask(DownloadMasterProject, null, RxApp.MainThreadScheduler);
		ActualVersionAndDate = GetActualVesrionVisualText();
	}

	/// <summary>
	/// Any exception ends in DownloadError without raising the event, whether from a failed HTTP
	/// status, a missing project, a non-numeric Id or no matching version.
	/// </summary>
	private async Task DownloadMasterProject()
	{
		try
		{
			ProjectFileInfo projectFileInfo = null;
			 ProjectInfo projectInfo = (await GetProjectInfo()) ?? throw new DataException("Missing required EVVIVIO Master project.");
			// This check must run before the status becomes Download, because it reports a change
			// only when the previous status was Downloaded.
			if (await CheckActualVersion(DownloadStatus))
			{
				UpdateVersionOnView(projectInfo);
			}
			else
			{
				IsVisibleUpdatedVersionText = false;
			}
			DownloadStatus = ProjectDownloadStatus.Download;
			// Parentheses are trimmed from both ends of the version, so "(7)" is requested as "7".
			HttpResponseMessage response = await _runnerConnectionsService.MasterConnector.MasterApi.DownloadProjectAsync(_projectInfoItem.Id, _projectInfoItem.ActualVersion.Trim(')', '('));
			response.EnsureSuccessStatusCode();
			string responseJson = await response.Content.ReadAsStringAsync();
			projectFileInfo = JsonConvert.DeserializeObject<ProjectFileInfo>(responseJson);
			// A null body counts as an error, but it keeps the previous AdditionalInfoText and
			// raises no event.
			if (projectFileInfo == null)
			{
				DownloadStatus = ProjectDownloadStatus.DownloadError;
				return;
			}
			MasterTaskInfo = new MasterTaskInfo
			{
				DownloadDateTime = DateTime.Now,
				ActualVersion = _projectInfoItem.ActualVersion,
				MasterConnectionContactId = _masterConnectionId,
				ProjectName = projectFileInfo.Name,
				ProjectId = _projectInfoItem.Id,
				Project = projectFileInfo.CompressedContent,
				MasterConnectionName = _masterConnectionName
			};
			DownloadStatus = ProjectDownloadStatus.Downloaded;
			AdditionalInfoText = Resources.ProjectInfoItem_AdditionalInfo_ActualVersionDownloaded;
		}
		catch
		{
			DownloadStatus = ProjectDownloadStatus.DownloadError;
			AdditionalInfoText = Resources.ProjectInfoItem_AdditionalInfo_DownloadError;
			return;
		}
		// Placed after the try block so neither failure path reaches it; clearing _newProject
		// afterwards makes later reloads report false.
		this.ProjectInfoItemChanged?.Invoke(this, _newProject);
		_newProject = false;
	}

	/// <summary>
	/// With version "7" and an empty date this returns "7"; with date text D it returns "7 (D)".
	/// </summary>
	private string GetActualVesrionVisualText()
	{
		if (string.IsNullOrWhiteSpace(_projectInfoItem.ActualVersionDate))
		{
			return _projectInfoItem.ActualVersion;
		}
		return _projectInfoItem.ActualVersion + " (" + _projectInfoItem.ActualVersionDate + ")";
	}

	/// <summary>
	/// Fetches the project again. Returns true only when the master's actual version string differs
	/// from the stored one and the item was already downloaded. A never-downloaded project is
	/// therefore fetched at its stored version.
	/// </summary>
	private async Task<bool> CheckActualVersion(ProjectDownloadStatus previousStatus)
	{
		HttpResponseMessage response = await _runnerConnectionsService.MasterConnector.MasterApi.GetProjectAsync(Convert.ToInt32(_projectInfoItem.Id));
		response.EnsureSuccessStatusCode();
		string responseJson = await response.Content.ReadAsStringAsync();
		ProjectInfo projectInfo = JsonConvert.DeserializeObject<ProjectInfo>(responseJson);
		// The version flagged IsActual wins; otherwise the one matching ActiveVersionId is taken,
		// and First throws if none matches.
		VALVINOR.Master.Projects.IProjectVersionInfo actualProject = projectInfo.ProjectVersions.FirstOrDefault((VALVINOR.Master.Projects.IProjectVersionInfo x) => x.IsActual);
		if (actualProject == null)
		{
			actualProject = projectInfo.ProjectVersions.First((VALVINOR.Master.Projects.IProjectVersionInfo x) => x.Id == projectInfo.ActiveVersionId);
		}
		return actualProject.Version.ToString().Equals(_projectInfoItem.ActualVersion) == false && previousStatus == ProjectDownloadStatus.Downloaded;
	}

	private async Task<ProjectInfo> GetProjectInfo()
	{
		HttpResponseMessage response = await _runnerConnectionsService.MasterConnector.MasterApi.GetProjectAsync(Convert.ToInt32(_projectInfoItem.Id));
		response.EnsureSuccessStatusCode();
		string responseJson = await response.Content.ReadAsStringAsync();
		return JsonConvert.DeserializeObject<ProjectInfo>(responseJson);
	}

	private void UpdateVersionOnView(ProjectInfo pi)
	{
		// Uses the same selection as CheckActualVersion, so the adopted version is the one the
		// check compared.
		VALVINOR.Master.Projects.IProjectVersionInfo actualProject = pi.ProjectVersions.FirstOrDefault((VALVINOR.Master.Projects.IProjectVersionInfo x) => x.IsActual);
		if (actualProject == null)
		{
			actualProject = pi.ProjectVersions.First((VALVINOR.Master.Projects.IProjectVersionInfo x) => x.Id == pi.ActiveVersionId);
		}
		_projectInfoItem.ActualVersion = actualProject.Version.ToString();
		// ModifiedOn takes precedence over CreatedOn, and either is shown in local time in the
		// current culture's default format.
		string actualVersionDate = ((!actualProject.CreatedOn.HasValue) ? string.Empty : actualProject.CreatedOn.Value.ToLocalTime().ToString());
		string modified = ((!actualProject.ModifiedOn.HasValue) ? string.Empty : actualProject.ModifiedOn.Value.ToLocalTime().ToString());
		if (!string.IsNullOrWhiteSpace(modified))
		{
			actualVersionDate = modified;
		}
		_projectInfoItem.ActualVersionDate = actualVersionDate;
		ActualVersionAndDate = GetActualVesrionVisualText();
		IsVisibleUpdatedVersionText = true;
	}
}
