/*
 * Shows the projects available on one master connection and marks each as downloaded and current,
 * downloaded but outdated, or not downloaded, by comparing them with the task contacts passed in.
 * At construction it seeds a list of per-contact records, sets up a shared connection-status
 * stream and starts loading the project list, which the view model fetches and parses from JSON
 * into item view models. While activated, search text hides items and the selected sort order
 * rearranges them. Changes raised by an item either create a new task contact or update an
 * existing one, recording the outcome in MasterProjectsFinalInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VALVINOR.Master.Projects;
using Core.Master.Projects;
using DynamicData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Localization;
using Runner.Core.Models;
using Runner.Core.Models.Statuses;
using Runner.Core.Services;
using Runner.Core.Statuses;
using Splat;

namespace Runner.Core.ViewModels
{
    /// <summary>
    /// The window's state for one master connection; the view must activate it for filtering,
    /// sorting and status updates to run.
    /// </summary>
    public class MasterTasksViewModel : ReactiveObject, IActivatableViewModel
    {
        public ReactiveCommand<Unit, Unit> GetMasterProjectsCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseWindowCommand { get; }
        public ReactiveCommand<Unit, Unit> ClearSearchCommand { get; }
        /// <summary>
        /// CloseWindowCommand awaits this interaction, so the view has to register a handler for
        /// it.
        /// </summary>
        public Interaction<Unit, Unit> CloseWindow { get; } = new Interaction<Unit, Unit>();

        /// <summary>
        /// Holds the item view models in display order; loading, sorting and filtering all work on
        /// this one collection.
        /// </summary>
        public ObservableCollection<ProjectInfoItemViewModel> ProjectsInfoListOutput;
        public ObservableCollection<ProjectItemSortItem> ProjectItemSortTypes;
        
        [Reactive] public bool ProjectsListIsLoading { get; set; }
        [Reactive] public string ConnectionDisplayName { get; set; }
        [Reactive] public string ProjectSearchString { get; set; }
        [Reactive] public ProjectInfoItemViewModel SelectedProjectInfo { get; set; }
        [Reactive] public ProjectItemSortItem SelectedProjectItemSortItem { get; set; }

        private readonly IRunnerConnectionsService _runnerConnectionsService;
        private readonly IContactService _contactService;
        /// <summary>
        /// Passed to every project item so each item knows which master connection it came from.
        /// </summary>
        private readonly Guid _masterConnectionContactGuid;
        private readonly List<IContact> _allContacts;

        [ObservableAsProperty]
        public ConnectionStatus ConnectionStatus { get; }
        /// <summary>
        /// Starts with one record per task contact given to the constructor (Edited false); the
        /// item-changed handler adds or replaces records, setting Edited to true.
        /// </summary>
        public List<MasterProjectFinalInfo> MasterProjectsFinalInfo { get; private set; }

        /// <summary>
        /// Published so that one StatusChanged subscription feeds every observer, and only once
        /// Connect is called on activation.
        /// </summary>
        protected IConnectableObservable<ConnectionStatus> connectionStatusObservable;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// The services come from the Splat locator, so they must be registered before this view
        /// model is built.
        /// </summary>
        public MasterTasksViewModel(MasterConnectionContact connectionContact, List<MasterTaskContact> masterTaskContactList, List<IContact> allContacts)
        {
            ConnectionDisplayName = connectionContact.DisplayStyle.DisplayName;
            MasterProjectsFinalInfo = new List<MasterProjectFinalInfo>();
            foreach (var contact in masterTaskContactList)
            {
                var vm = new MasterProjectFinalInfo
                {
                    Edited = false,
                    LastDownloadedVersion = contact.Version,
                    LastDownloadTime = contact.DownloadDateTime,
                    MasterTaskContact = contact,
                };
                MasterProjectsFinalInfo.Add(vm);
            }
            _runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();
            _contactService = Locator.Current.GetService<IContactService>();
            _masterConnectionContactGuid = connectionContact.Guid;
            _allContacts = allContacts;
            
            ProjectsInfoListOutput = new ObservableCollection<ProjectInfoItemViewModel>();

            connectionStatusObservable =
                Observable
                    .FromEventPattern<ConnectionStatus>(handler => connectionContact.StatusChanged += handler,
                        handler => connectionContact.StatusChanged -= handler)
                    .Select(pattern => pattern.EventArgs)
                    .Publish();
            
            //
            // Client status changed subscription.
            // Listens master api provider events from the client object.
            //
            connectionStatusObservable
                .ToPropertyEx(this, x => x.ConnectionStatus, connectionContact.Status, scheduler: RxApp.MainThreadScheduler);

            //
            // Initializes sort functions for projects list.
            //
            ProjectItemSortTypes = new ObservableCollection<ProjectItemSortItem>
            {
                new()
                {
                    SortType = ProjectItemSortType.MasterId,
                    DisplayText = Resources.MasterTasksViewModel_ByIdInEvvivioMaster,
                },
                new()
                {
                    SortType = ProjectItemSortType.ProjectName,
                    DisplayText = Resources.MasterTasksViewModel_ByName,
                },
                new()
                {
                    SortType = ProjectItemSortType.DownloadedFirst,
                    DisplayText = Resources.MasterTaskViewModel_DownloadedFirst,
                },
                new()
                {
                    SortType = ProjectItemSortType.UpdateRequiredFirst,
                    DisplayText = Resources.MasterTaskViewModel_UpdateRequiredFirst,
                },
            };
            // The default is ordering by master Id; the sort subscription applies it when the view
            // is activated.
            SelectedProjectItemSortItem = ProjectItemSortTypes[0];
            
            //
            // Starts project list autofill.
            //
            GetMasterProjectsCommand = ReactiveCommand.CreateFromTask(GetMasterProjects, outputScheduler: RxApp.MainThreadScheduler);
            CloseWindowCommand = ReactiveCommand.CreateFromTask(CloseWindowImpl, outputScheduler: RxApp.MainThreadScheduler);
            ClearSearchCommand = ReactiveCommand.Create(ClearSearch, outputScheduler: RxApp.MainThreadScheduler);
            // Loading starts right away in the constructor, before activation, so items can arrive
            // before any filter or sort is applied.
            GetMasterProjectsCommand.Execute().Subscribe();
            
            this.WhenActivated(d =>
            {
                // WhenAnyValue emits the current value first; the initial null search string is
                // dropped, so filtering starts at the first real text.
                this
                    .WhenAnyValue(x => x.ProjectSearchString)
                    .WhereNotNull()
                    .Subscribe(x =>
                    {
                        FilterProjectsList(x);
                    })
                    .DisposeWith(d);
                
                // Disposing the connection on deactivation unsubscribes from StatusChanged; a
                // later activation connects again.
                connectionStatusObservable.Connect().DisposeWith(d);

                // Also fires with the current selection on activation. The list is not re-sorted
                // when loading finishes, only here.
                this
                    .WhenAnyValue(x => x.SelectedProjectItemSortItem)
                    .Subscribe(x => { SortProjectsList(x.SortType); })
                    .DisposeWith(d);
            });
        }

        private void ClearSearch()
        {
            // Set to empty, not null, because null is filtered out before FilterProjectsList; an
            // empty string is contained in every name, so every item becomes visible.
            ProjectSearchString = string.Empty;
        }

        private async Task GetMasterProjects()
        {
            ProjectsListIsLoading = true;
            var response = await _runnerConnectionsService.MasterConnector.MasterApi.GetProjectListAsync();
            // The flag is cleared before the status check, so an error status still ends the
            // loading state before EnsureSuccessStatusCode throws.
            ProjectsListIsLoading = false;
            response.EnsureSuccessStatusCode();

            // A body without a "projects" key gives null here, which the following check treats
            // the same as an empty array.
            var jProjectsArray = (JArray)JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync())!["projects"];

            // With no projects the current items stay as they are; the list is cleared only when
            // new data exists.
            if (jProjectsArray is { Count: > 0 })
            {
                // Array nullability has already been verified.
                var projectsInfoList = jProjectsArray.ToObject<ObservableCollection<ProjectInfo>>()!;
                while (ProjectsInfoListOutput.Count > 0)
                {
                    ProjectsInfoListOutput.RemoveAt(0);
                }
                foreach (var projectInfo in projectsInfoList)
                {
                    // Keeps only the version whose Id equals the project's ActiveVersionId.
                    var projectVersionInfos = projectInfo.ProjectVersions.Where(x => x.Id == projectInfo.ActiveVersionId);
                    if (projectVersionInfos != null && !projectVersionInfos.Any())
                    {
                        // A project whose active version id matches none of its versions is not
                        // shown.
                        continue;
                    }

                    ProjectDownloadStatus stateOfDownload = default;
                    // A project counts as downloaded when a task contact stores its Id as a
                    // string, e.g. project Id 42 matches StoredMasterProjectId "42".
                    var contactInfo = MasterProjectsFinalInfo.Find(x => x.MasterTaskContact.StoredMasterProjectId != null && x.MasterTaskContact.StoredMasterProjectId.Equals(projectInfo.Id.ToString()));
                    if (contactInfo != null && contactInfo.MasterTaskContact != null)
                    {
                        stateOfDownload = CompareActualVersions(contactInfo.MasterTaskContact, projectInfo) ? ProjectDownloadStatus.ActualAndDownloaded : ProjectDownloadStatus.NotActualButDownloaded;
                    }
                    else
                    {
                        stateOfDownload = ProjectDownloadStatus.NotDownloaded;
                    }

                    // The continue above guarantees at least one match, so index 0 exists.
                    var shownProjectVersionInfo = projectVersionInfos.ToList()[0];

                    // Это поле может быть равно null
                    string projectVersionLastModified = shownProjectVersionInfo.CreatedOn?.ToLocalTime().ToString() ?? string.Empty;
                    // A set ModifiedOn takes precedence over CreatedOn; with neither set the date
                    // shown is empty.
                    var modifiedOn = shownProjectVersionInfo.ModifiedOn?.ToLocalTime().ToString() ?? string.Empty;
                    if (!string.IsNullOrWhiteSpace(modifiedOn))
                    {
                        projectVersionLastModified = modifiedOn;
                    }

                    var projectItem = new ProjectInfoItemViewModel(
                        new ProjectInfoItem
                        {
                            ActualVersion = shownProjectVersionInfo.Version.ToString(),
                            ActualVersionDate = projectVersionLastModified,
                            Id = projectInfo.Id.ToString(),
                            Name = projectInfo.Name,
                        },
                        _masterConnectionContactGuid,
                        ConnectionDisplayName,
                        stateOfDownload);
                    // Lets the item report a download or update back to this view model, which
                    // then creates or updates the task contact.
                    projectItem.ProjectInfoItemChanged += ProjectInfoItemViewModel_ProjectInfoItemChanged;
                    ProjectsInfoListOutput.Add(projectItem);
                }
            }
        }

        /// <summary>
        /// The flag says whether the item has no task contact yet (true) or already has one to
        /// update (false). Any exception, including a missing record, ends the handler without
        /// changing MasterProjectsFinalInfo.
        /// </summary>
        private async void ProjectInfoItemViewModel_ProjectInfoItemChanged(object sender, bool newProject)
        {
            if (sender == null)
            {
                return;
            }

            var projectItemViewModel = (ProjectInfoItemViewModel)sender;

            try
            {
                // Because of ConfigureAwait(false), the code after each await may run off the UI
                // thread.
                if (newProject)
                {
                    //
                    // Создастся новый контакт с должными настройками
                    //
                    var contact = await _contactService
                        .AddNewMasterTaskContactAsync(projectItemViewModel.MasterTaskInfo, _allContacts, projectItemViewModel.Name)
                        .ConfigureAwait(false);

                    //
                    // Создается новый финальный объект, который будет отображаться в окне
                    //
                    var vmTargetInfo = new MasterProjectFinalInfo
                    {
                        Edited = true,
                        LastDownloadedVersion = contact.Version,
                        LastDownloadTime = contact.DownloadDateTime,
                        MasterTaskContact = contact,
                    };
                    // New records are appended with Edited true so they differ from the records
                    // built in the constructor.
                    MasterProjectsFinalInfo.Add(vmTargetInfo);
                }
                else
                {
                    //
                    // Обновляется состояние задачи для старого контакта 
                    //
                    var vmTargetInfo = MasterProjectsFinalInfo.First(x => x.MasterTaskContact.StoredMasterConnectionName.Equals(ConnectionDisplayName) && x.MasterTaskContact.StoredMasterProjectId.Equals(projectItemViewModel.Id));
                    // The record is found by this connection's display name and the item's Id;
                    // First throws when none matches, which the catch below absorbs.
                    if (vmTargetInfo.MasterTaskContact != null)
                    {
                        var taskContact = await _contactService
                            .UpdateTaskContactProjectAndVersionAsync(vmTargetInfo.MasterTaskContact, projectItemViewModel.MasterTaskInfo.Project, projectItemViewModel.MasterTaskInfo.ActualVersion)
                            .ConfigureAwait(false) as MasterTaskContact;

                        //
                        // Обновляется состояние виджета для задачи
                        //
                        var newTargetInfo = new MasterProjectFinalInfo
                        {
                            MasterTaskContact = taskContact!,
                            Edited = true,
                            LastDownloadedVersion = taskContact!.Version,
                            LastDownloadTime = taskContact.DownloadDateTime,
                        };
                        // The updated record takes the old one's place in the list rather than
                        // being appended.
                        MasterProjectsFinalInfo.Replace(vmTargetInfo, newTargetInfo);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Awaits the view's handler for CloseWindow; the window closes only if that handler does
        /// so.
        /// </summary>
        private async Task CloseWindowImpl() => await CloseWindow.Handle(Unit.Default);

        private void FilterProjectsList(string searchString)
        {
            foreach (var x in ProjectsInfoListOutput)
            {
                // Hides rather than removes, so the collection and its order are unchanged;
                // matching is a case-insensitive substring test, e.g. "ALP" matches "alpha".
                x.IsVisible = x.Name.Contains(searchString, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private void SortProjectsList(ProjectItemSortType type)
        {
            // The value at index (int)DownloadStatus is that status's rank, and lower ranks come
            // first. For example, a status with value 2 ranks 0 here but 1 in the second map. Each
            // map needs an entry for every status value.
            // The added statuses rank as the first five they mean: Active, ActualAndDownloaded and
            // Downloaded as DownloadedActual; NotActualButDownloaded, OutdatedVersion and
            // PreDownload as DownloadedNotActual; Download, InWork and Queue as Downloading;
            // DownloadError and Uploaded as NotDownloaded; NotFoundOnHub as Unknown.
            int[] dowloadedFirstMap = { 4, 2, 0, 1, 3, 0, 0, 3, 2, 0, 3, 1, 4, 1, 1, 3, 2 };
            // Ranks the same statuses so that the not-actual group sorts ahead of the
            // downloaded-actual group.
            int[] updateRequiredMapping = { 4, 2, 1, 0, 3, 1, 1, 3, 2, 1, 3, 0, 4, 0, 0, 3, 2 };

            // MasterId has no case of its own and falls to the default, which parses each Id
            // string as an unsigned integer and orders numerically.
            List<ProjectInfoItemViewModel> temp = type switch
            {
                ProjectItemSortType.ProjectName => ProjectsInfoListOutput.OrderBy(x => x.Name, StringComparer.InvariantCultureIgnoreCase).ToList(),
                ProjectItemSortType.DownloadedFirst => ProjectsInfoListOutput.OrderBy(x => dowloadedFirstMap[(int)x.DownloadStatus]).ToList(),
                ProjectItemSortType.UpdateRequiredFirst => ProjectsInfoListOutput.OrderBy(x => updateRequiredMapping[(int)x.DownloadStatus]).ToList(),
                _ => ProjectsInfoListOutput.OrderBy(x => Convert.ToUInt32(x.Id)).ToList(),
            };
            // temp is materialized by ToList before clearing; a lazy OrderBy over the collection
            // being cleared would yield nothing.
            ProjectsInfoListOutput.Clear();
            ProjectsInfoListOutput.AddRange(temp);
        }

        /// <summary>
        /// Returns true when the contact's stored version equals the project's current version.
        /// </summary>
        private bool CompareActualVersions(MasterTaskContact contact, ProjectInfo project)
        {
            var activeVersion = project.ProjectVersions.FirstOrDefault(x => x.IsActual);
            // A version flagged IsActual wins; otherwise the version whose Id is ActiveVersionId
            // is used, and First throws if neither exists.
            var latestVersion = activeVersion == null ? project.ProjectVersions.First(x => x.Id == project.ActiveVersionId).Version : activeVersion.Version;
            // Surrounding parentheses are stripped from the stored version, so "(3)" compared with
            // version 3 yields "3" equals "3", giving true.
            return contact.Version.Trim(new[] { '(', ')' }).Equals(latestVersion.ToString());
        }
    }
}
