/*
 * Builds the main window's view model from its services and wires the reactive plumbing the view
 * depends on. Dialogs are exposed as interactions, and the contact list is kept in a source list
 * whose bound output changes only on the UI thread. Most chat commands route to ExecuteCommands
 * and take their enabled state from whichever contact is selected. Subscriptions made on
 * activation map the selected contact to its chat, load history, filter contacts and save unread
 * counts on deactivation. The constructor ends by creating the message, robot and impact managers
 * and handing them to the command execution service.
 */
using DynamicData;

using Microsoft.AspNetCore.SignalR.Client;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Robot.Core;

using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Managers;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Settings;
using Runner.Core.MessageBox;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.Statuses;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Logging;

using Splat;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

using Timer = System.Timers.Timer;

namespace Runner.Core.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
    {
        /// <summary>
        /// Most dependencies arrive through the constructor, but the parameter service is pulled
        /// from the Splat locator. The settings are read synchronously before anything that needs
        /// them.
        /// </summary>
        public MainWindowViewModel(
            IContactService contactService,
            IHistoryService historyService,
            IRobotExtended robot,
            IRobotLaunchService robotLaunchService,
            ISettings settings,
            ICommandExecutionService commandExecutionService,
            IUnreadMessageService unreadMessageService)
        {
            RunnerLogger.Info($"Runner started");

            // The activator is what makes the WhenActivated block below run; its subscriptions
            // live only while the view is active.
            Activator = new ViewModelActivator();
            HistoryContacts = new Stack<Guid>();
            // Each interaction lets the view model ask the view for input and await the handler's
            // answer. For example, the settings interaction sends the current
            // AllSettingsWindowData and gets the edited AllSettingsWindowData back.
            SwitchSelectedContactInteraction = new Interaction<int, Unit>();
            ShowFileDialogInteraction = new Interaction<FileDialogArgs, string>();
            ShowSettingsDialogInteraction = new Interaction<AllSettingsWindowData, AllSettingsWindowData>();
            ShowMessageBoxInteraction = new Interaction<MessageBoxArgs, DialogResult>();
            ShowMessageBoxWithCheckboxInteraction = new Interaction<MessageBoxArgsWithOption, DialogResult>();
            EditLocalTaskContactInteraction = new Interaction<LocalTaskContact, LocalTaskContact>();
            EditMasterTaskContactInteraction = new Interaction<MasterTaskContact, MasterTaskContact>();
            EditMasterTaskImpactContactInteraction = new Interaction<MasterTaskImpactContact, MasterTaskImpactContact>();
            EditMasterConnectionContactInteraction = new Interaction<MasterConnectionContact, MasterConnectionContact>();
            ShowMasterConnectionWindowInteraction = new Interaction<MasterConnectionContact, MasterConnectionContact>();
            ShowMasterProjectsInteraction = new Interaction<MasterTasksViewModel, MasterTasksViewModel>();
            ChangeCommandsIconInteraction = new Interaction<bool, Unit>();
            RunSendAnimationInteraction = new Interaction<Unit, Unit>();

            _environmentData = CustomContactEnvironmentData.GetInstance();
            _unreadMessageService = unreadMessageService;
            // Splat's GetService returns null when nothing is registered for the type, so this
            // field can be null.
            _parameterService = Locator.Current.GetService<IParameterService>(null);
            CommandExecutionService = commandExecutionService;
            Settings = settings;

            // Result blocks the constructing thread until the settings file is read, and a failure
            // surfaces here as an AggregateException. The model is needed below to set the history
            // page size.
            _settingsModel = Settings.ReadSettingsAsync().Result;

            // The source list is the only place contacts are added or removed; the view sees only
            // the read-only collection bound from it.
            _contactList = new SourceList<ContactViewModel>();

            // ObserveOn moves every changeset to the UI thread before Bind applies it, so edits to
            // the source list can come from any thread. The subscription is never disposed, so the
            // binding lasts as long as the view model.
            _contactList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _contactListOutput)
                .Subscribe();

            ContactService = contactService;
            RobotLaunchService = robotLaunchService;
            Robot = robot;

            // The result is the can-execute for clearing history and opening the history folder.
            // It is recomputed each time the active chat, its message collection or that
            // collection's count changes.
            IObservable<bool> isChatNotNull = this.WhenAnyValue(
                x => x.ActiveChatViewModel.Messages.Count,
                count =>
                {
                    // An empty chat always disables both commands, whatever the contact type.
                    if (ActiveChatViewModel.Messages.Count == 0)
                    {
                        return false;
                    }
                    // A local task chat needs at least four messages: three gives false, four
                    // gives true. It returns here, so the later checks never see a local task.
                    if (SelectedContactViewModel is LocalTaskContactViewModel)
                    {
                        if (ActiveChatViewModel.Messages.Count > 3)
                        {
                            return true;
                        }
                        return false;
                    }
                    if (SelectedContactViewModel is RunnerContactViewModel)
                    {
                        // For a runner contact, two messages disable the commands only when
                        // message 1 is the greeting. Three messages disable them only when
                        // message 1 is the greeting and message 2 is the license error. Any other
                        // count falls through to the checks below.
                        switch (count)
                        {
                            // Example: two messages whose first is the greeting gives false; two
                            // messages where the first is anything else gives true.
                            case 2:
                                return !IsHelloMessage();
                            case 3:
                                return !(IsHelloMessage() && IsLicenseErrorMessage());
                        }
                    }
                    // A task that has never been given a status keeps the commands disabled even
                    // when it has messages.
                    if (SelectedContactViewModel is TaskContactViewModel taskContactViewModel)
                    {
                        if (taskContactViewModel.TaskStatus == TaskStatus.Empty)
                        {
                            return false;
                        }
                    }
                    // An impact contact whose status is Cancel also disables the commands.
                    if (SelectedContactViewModel is MasterTaskImpactContactViewModel cancel)
                    {
                        if (cancel.TaskStatus == MasterTaskImpactStatus.Cancel)
                        {
                            return false;
                        }
                    }

                    // A chat whose only message is the runner's empty-history notice disables the
                    // commands. Every other case that reaches this point enables them.
                    return !(count == 1 && IsEmptyHistoryMessage());
                }
                );

            // Throttle waits until the selection has been stable for 500 ms: selecting A and then
            // B within 200 ms emits only B, 500 ms after B. Nulls and repeats are dropped.
            // Replay(1) with RefCount shares one upstream subscription and hands the latest
            // contact to late subscribers.
            IObservable<ContactViewModel> sharedSelectedContactObservable =
                this.WhenAnyValue(x => x.SelectedContactViewModel)
                    .Throttle(TimeSpan.FromMilliseconds(500))
                    .WhereNotNull()
                    .DistinctUntilChanged()
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Replay(1)
                    .RefCount();

            // Commands created without a can-execute are still disabled while they run, because
            // ReactiveCommand does not allow overlapping executions.
            AddLocalProjectReactiveCommand = ReactiveCommand.CreateFromTask(AddEvvivioProjectFromFileSystemAsync);

            AddEvvivioMasterConnectionReactiveCommand = ReactiveCommand.CreateFromTask(ShowMasterConnectionWindowAsync);

            OpenEvvivioMasterProjectsWindowReactiveCommand = ReactiveCommand.CreateFromTask(UpdateAllMasterTasks);

            OpenSettingsReactiveCommand = ReactiveCommand.CreateFromTask(UpdateSettings);

            // The output scheduler delivers each command's results on the UI thread, so
            // subscribers may touch bound properties.
            ShowCommandsPanelReactiveCommand = ReactiveCommand.CreateFromTask(ChangeCommandsIconVisibility, outputScheduler: RxApp.MainThreadScheduler);

            HideCommandsPanelReactiveCommand = ReactiveCommand.CreateFromTask(HideCommandsIconVisibility, outputScheduler: RxApp.MainThreadScheduler);

            // Both history commands share the isChatNotNull rule above.
            ClearChatHistoryReactiveCommand = ReactiveCommand.CreateFromTask<string>(ClearHistoryAsync, canExecute: isChatNotNull, outputScheduler: RxApp.MainThreadScheduler);

            OpenHistoryFolderReactiveCommand = ReactiveCommand.CreateFromTask(OpenHistoryFolder, canExecute: isChatNotNull, outputScheduler: RxApp.MainThreadScheduler);

            EditContactReactiveCommand = ReactiveCommand.CreateFromTask<ContactViewModel>(EditContactAsync, outputScheduler: RxApp.MainThreadScheduler);

            // Takes a string and reports a bool result to subscribers.
            RemoveContactReactiveCommand = ReactiveCommand.CreateFromTask<string, bool>(RemoveContactAsync, outputScheduler: RxApp.MainThreadScheduler);

            MoveContactWithPriorityReactiveCommand = ReactiveCommand.CreateFromTask<TaskContactViewModel>(SwitchToNextContact, outputScheduler: RxApp.MainThreadScheduler);

            LoadPartialHistoryReactiveCommand = ReactiveCommand.CreateFromTask(UploadPartialHistoryAsync, outputScheduler: RxApp.MainThreadScheduler);

            LoadAllContactsReactiveCommand = ReactiveCommand.CreateFromTask(LoadAllContactsAsync, outputScheduler: RxApp.MainThreadScheduler);

            MessageBoxReactiveCommand = ReactiveCommand.CreateFromTask(OnClickMessageBoxButtonAsync, outputScheduler: RxApp.MainThreadScheduler);

            SetSelectedFilePathCommand = ReactiveCommand.CreateFromTask<string>(SetSelectedFilePathImpl, outputScheduler: RxApp.MainThreadScheduler);

            SendMessageToChatReactiveCommand = ReactiveCommand.CreateFromTask<string>(SendMessageToChatAsync, outputScheduler: RxApp.MainThreadScheduler);

            // OfType ignores selections that are not task contacts, and Switch follows
            // CanStartTask of the latest task contact, dropping the previous one's stream. So
            // while a non-task contact is selected, the value still comes from the last task
            // contact. The busy check runs only when CanStartTask emits, not when other contacts'
            // status changes.
            StartTaskReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<TaskContactViewModel>()
                        .Select((TaskContactViewModel task) => task.WhenAnyValue(x => x.CanStartTask))
                        .Switch()
                        .Select(x => x && !ContactAnyBusyStatus()),
                    outputScheduler: RxApp.MainThreadScheduler);

            // Stop follows CanStopTask the same way but has no busy check, so a task can be
            // stopped while others run.
            StopTaskReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<TaskContactViewModel>()
                        .Select((TaskContactViewModel task) => task.WhenAnyValue(x => x.CanStopTask))
                        .Switch(),
                    outputScheduler: RxApp.MainThreadScheduler);

            // Connect, disconnect and load-tasks all run ExecuteCommands; the IChatCommandArgs
            // passed at execution decide what happens. Each tracks its own flag on the selected
            // connection contact.
            ConnectReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<ConnectionContactViewModel>()
                        .Select((ConnectionContactViewModel connection) => connection.WhenAnyValue(x => x.CanConnect))
                        .Switch(),
                    outputScheduler: RxApp.MainThreadScheduler);

            DisconnectReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<ConnectionContactViewModel>()
                        .Select((ConnectionContactViewModel connection) => connection.WhenAnyValue(x => x.CanDisconnect))
                        .Switch(),
                    outputScheduler: RxApp.MainThreadScheduler);

            LoadTasksReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<ConnectionContactViewModel>()
                        .Select((ConnectionContactViewModel connection) =>
                            connection.WhenAnyValue(x => x.CanLoadTasks))
                        .Switch(),
                    outputScheduler: RxApp.MainThreadScheduler);

            // Every subscriber adds its own handler to ConnectionStatusChanged. The value is true
            // after a Connected event and false after any other status, with repeats removed.
            IObservable<bool> atLeastOneMasterIsConnected = Observable.FromEventPattern<ConnectionStatus>(
                    handler => CommandExecutionService.ConnectionStatusChanged += handler,
                    handler => CommandExecutionService.ConnectionStatusChanged -= handler)
                .Select(x => x.EventArgs == ConnectionStatus.Connected)
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler);

            // Enabled only after a Connected event has arrived from the execution service.
            LoadTasksFromAnyAvailableMasterReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    atLeastOneMasterIsConnected,
                    outputScheduler: RxApp.MainThreadScheduler);

            // Impact contacts use the same Switch pattern, with CanStartTask for start and
            // CanCancelTask for stop.
            StartTaskImpactReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<MasterTaskImpactContactViewModel>()
                        .Select((MasterTaskImpactContactViewModel task) =>
                            task.WhenAnyValue(x => x.CanStartTask))
                        .Switch(),
                    outputScheduler: RxApp.MainThreadScheduler);

            StopTaskImpactReactiveCommand = ReactiveCommand.CreateFromTask<IChatCommandArgs>(
                    ExecuteCommands,
                    this.WhenAnyValue(x => x.SelectedContactViewModel)
                        .OfType<MasterTaskImpactContactViewModel>()
                        .Select((MasterTaskImpactContactViewModel task) =>
                            task.WhenAnyValue(x => x.CanCancelTask))
                        .Switch(),
                    outputScheduler: RxApp.MainThreadScheduler);

            // Clearing the string also refreshes the contact filter through the search
            // subscription while the view is active.
            ClearSearchCommand = ReactiveCommand.Create(
                () =>
                {
                    ContactsSearchString = string.Empty;
                },
                outputScheduler: RxApp.MainThreadScheduler);

            HideMasterTaskImpactContactsReactiveCommand =
                ReactiveCommand.CreateFromTask(HideMasterTaskImpactContactsAsync, outputScheduler: RxApp.MainThreadScheduler);

            // The execution service is given this command so it can push impact lists back into
            // the view model.
            UpdateMasterTaskImpactContactsReactiveCommand = ReactiveCommand.CreateFromTask<List<MasterTaskImpactInfo>>(UpdateMasterTaskImpactContactsAsync, outputScheduler: RxApp.MainThreadScheduler);

            CommandExecutionService.CreateServiceCommands(UpdateMasterTaskImpactContactsReactiveCommand);

            // Chats are kept here, separately from contacts, and matched to them by ContactGuid.
            _chatViewModels = new ObservableCollection<ChatViewModel>();
            // Only added chats are counted; NewItems is null on a reset, so the null check skips
            // it. Removals start no work.
            _chatViewModels.CollectionChanged += (_, e) => e.NewItems?.OfType<ChatViewModel>().ToList().ForEach(CountUnreadInBackground);

            // Everything added to d is disposed when the view deactivates and rebuilt on the next
            // activation.
            this.WhenActivated(
            (CompositeDisposable d) =>
            {
                // Any emits true on the first Connected event and then completes, so the default
                // load-task arguments are refreshed once per activation.
                atLeastOneMasterIsConnected
                .Any(x => x)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    RefreshDefualtLoadingTasksArgs();
                })
                .DisposeWith(d);

                // First throws if no chat has the selected contact's ContactGuid, which would end
                // this property's stream with an error. So each contact's chat must be in the chat
                // collection before that contact can be selected.
                sharedSelectedContactObservable
                .Select(
                    (ContactViewModel contactViewModel) =>
                        _chatViewModels.First(chatViewModel => contactViewModel.ContactGuid == chatViewModel.ContactGuid))
                .ToPropertyEx(this, x => x.ActiveChatViewModel, scheduler: RxApp.MainThreadScheduler)
                .DisposeWith(d);

                this.WhenAnyValue(x => x.ActiveChatViewModel)
                .WhereNotNull()
                .Subscribe(
                x =>
                {
                    // Runs on every change to a non-null active chat, including chats already
                    // loaded.
                    ChangeCurrentContact();
                })
                .DisposeWith(d);

                // Only chats not yet initialized trigger a history load. InvokeCommand skips
                // values while the command is still running, so a second uninitialized chat
                // selected mid-load is not loaded by this emission.
                this.WhenAnyValue(x => x.ActiveChatViewModel)
                .WhereNotNull()
                .Where((chatViewModel) => !chatViewModel.IsInitialized)
                .Select(
                _ => Unit.Default)
                .InvokeCommand(ReactiveCommand.CreateFromTask(LoadChatHistoryAndLaunchesAsync))
                .DisposeWith(d);

                this.WhenAnyValue(x => x.ContactsSearchString)
                .WhereNotNull()
                    .Subscribe(x =>
                    {
                        // Runs for every value, including the empty string set by the clear-search
                        // command.
                        FilterContactsList(x);
                    })
                    .DisposeWith(d);

                // These two blocks mirror settable properties into read-only output properties
                // updated on the UI thread.
                this.WhenAnyValue(x => x.IsVisibleMessageBoxButtonProperty)
                .WhereNotNull()
                .ToPropertyEx(
                        this,
                        x => x.IsVisibleMessageBoxButton,
                            scheduler: RxApp.MainThreadScheduler)
                .DisposeWith(d);

                this.WhenAnyValue(x => x.IsChatVisibleProperty)
                    .WhereNotNull()
                    .ToPropertyEx(
                            this,
                            x => x.IsChatVisible,
                            scheduler: RxApp.MainThreadScheduler)
                    .DisposeWith(d);

                // Whenever the contact count changes, the search service gets the current chats
                // and contacts. _masterManager is assigned later in this constructor, hence the
                // null-conditional call.
                this.WhenAnyValue(x => x.Contacts.Count)
                    .Subscribe(x =>
                    {
                        CommandExecutionService.Services.ContactSearchingService.UpdateAllContactsAndChatsInService(
                            _chatViewModels, Contacts);

                        _masterManager?.UpdateMasterTaskImpactContacts();
                    })
                    .DisposeWith(d);

                // Contacts are loaded again on each activation; the subscription is not added to
                // d.
                LoadAllContactsReactiveCommand.Execute().Subscribe();

                // Registered with d, so unread counts are written to file when the view
                // deactivates.
                Disposable
                .Create(() =>
                {
                    UnreadMessageService.SaveUnreadMessagesToFile();
                })
                .DisposeWith(d);
            });

            // The history page size comes from the settings read at the start of the constructor.
            historyService.MessagesPortion = _settingsModel.MessagesPortion;

            // The same ContactSearchingService instance goes to the execution service and to the
            // impact manager, so both work on one search state.
            var contactSearchingService = new ContactSearchingService();
            commandExecutionService.SetServices(contactSearchingService);

            _messagesManager = new MessagesManager();

            // Lazy defers construction, but Value is read a few lines below, so the robot manager
            // is still created in the constructor.
            _robotManagerLazy = new Lazy<RobotManager>(() =>
            {
                return new RobotManager(RobotLaunchService, _messagesManager);
            });

            // The impact manager gets the hide command so it can trigger hiding impact contacts
            // itself.
            _masterManager = new MasterTaskImpactContactManager(contactSearchingService, _messagesManager);
            _masterManager.SetCommands(HideMasterTaskImpactContactsReactiveCommand);
            // All three managers share one MessagesManager instance.
            commandExecutionService.SetManagers(
                _messagesManager,
                _robotManagerLazy.Value,
                _masterManager);

            // Registers the callbacks for incoming messages, answers, and robot stops or
            // exceptions from the activity server.
            commandExecutionService.SetActivityServerEventHandlers(
                ActivityConnection_RecieveMessage,
                ActivityConnection_AnswerMessage,
                ActivityConnection_RobotStopOrException);
        }
    }
}
