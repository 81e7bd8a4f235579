/*
 * Wraps a task contact for display and keeps its buttons and flags in step with the task's status.
 * The constructor fills in missing paths, turns the contact's StatusChanged event into one shared
 * stream that feeds TaskStatus, and derives each enable or visibility flag from TaskStatus.
 * Main-window commands arrive later through SetCommands, and the edit, remove and move-in-list
 * actions forward to them, so that call must come first. Whether the project has parameters is
 * worked out on the task pool after construction.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;
using Runner.Core.Services;
using Runner.Core.Statuses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Runner.Core.ViewModels.Contacts.Tasks
{
    public class TaskContactViewModel : ContactViewModel
    {
        protected ReactiveCommand<TaskContactViewModel, Unit>? _moveContactInListCommand;
        /// <summary>
        /// Published stream of status changes: subscribers attach first and Connect starts the
        /// event subscription, so one handler on StatusChanged feeds them all.
        /// </summary>
        protected IConnectableObservable<TaskStatus> taskStatusObservable;
        private readonly bool isFromMainWindow;
        private readonly bool isFromMessageWindow;
        private readonly TaskStatus taskStatus;

        [ObservableAsProperty]
        public bool CanStartTask { get; }

        [ObservableAsProperty]
        public bool CanStopTask { get; }

        [ObservableAsProperty]
        public TaskStatus TaskStatus { get; }

        public ReactiveCommand<Unit, Unit> ShowParametersPropertiesWindowCommand { get; protected set; }

        public ReactiveCommand<Unit, Unit> OpenProjectFolderCommand { get; protected set; }

        public new ITaskContact Contact => _model as ITaskContact;

        public new TaskContactPaths Paths => Contact.Paths as TaskContactPaths;

        public new DisplayStyle DisplayStyle => _model.DisplayStyle;

        protected IObservable<bool> CanOpenParametersWindow { get; }

        protected IObservable<bool> CanOpenProjectFolder { get; }

        public TaskContactViewModel(ITaskContact model) : base(model)
        {
            // Paths must exist before anything below reads Contact.Paths, including the parameter
            // check on the task pool; if absent they are built locally from the display name.
            if (Contact.Paths == null)
            {
                var paths = new LocalTaskContactPaths();
                paths.BuildPaths(model.DisplayStyle.DisplayName);

                Contact.Paths = paths;
            }

            // FromEventPattern adds the handler only on subscription, and Publish shares that one
            // subscription until Connect is called further down.
            taskStatusObservable =
                Observable
                    .FromEventPattern<TaskStatus>(handler => Contact.StatusChanged += handler,
                        handler => Contact.StatusChanged -= handler)
                    .Select<EventPattern<TaskStatus>, TaskStatus>(pattern => pattern.EventArgs)
                    .Publish();

            // Seeded with Contact.Status so TaskStatus holds the current state before the first
            // event arrives; later values are set on the main thread.
            taskStatusObservable
                .ToPropertyEx(this, x => x.TaskStatus, Contact.Status, false, RxApp.MainThreadScheduler);

            DisplayName = model.DisplayStyle.DisplayName;
            Description = model.Description;
            LastLaunchDateTime = model.LastLaunchDateTime;
            NextLaunchDateTime = model.NextLaunchDateTime;

            EditContactCommand = ReactiveCommand.CreateFromTask(EditContactAsync, outputScheduler: RxApp.MainThreadScheduler);
            RemoveContactCommand = ReactiveCommand.CreateFromTask(RemoveContactAsync, outputScheduler: RxApp.MainThreadScheduler);

            // Both the parameters window and the project folder are blocked only while the task is
            // still Created.
            CanOpenParametersWindow =
                this.WhenAnyValue(x => x.TaskStatus, status => status != TaskStatus.Created);

            CanOpenProjectFolder =
                this.WhenAnyValue(x => x.TaskStatus, status => status != TaskStatus.Created);

            ShowParametersPropertiesWindowCommand = ReactiveCommand.CreateFromTask(ShowParameterWindowImpl, CanOpenParametersWindow);

            OpenProjectFolderCommand =
                ReactiveCommand.Create(
                    OpenProjectFolder, // Allows to run in UI thread
                    CanOpenProjectFolder);

            this.WhenAnyValue(x => x.TaskStatus, status => status != TaskStatus.Created)
                .ToPropertyEx(this, x => x.CanUseChat, true, false, RxApp.MainThreadScheduler);

            this.WhenAnyValue(x => x.TaskStatus, status => status != TaskStatus.Created)
                .ToPropertyEx(this, x => x.DateTimeBlockIsVisible, true, false, RxApp.MainThreadScheduler);

            // Stopping is offered while running or already waiting on a stop request.
            this.WhenAnyValue(x => x.TaskStatus, status => status == TaskStatus.Running || status == TaskStatus.StopRequestWaiting)
                .ToPropertyEx(this, x => x.CanStopTask, true, false, RxApp.MainThreadScheduler);

            // Edit and delete share one rule: allowed in any state except Running and
            // StopRequestWaiting, given the states listed.
            this.WhenAnyValue(x => x.TaskStatus, status => status == TaskStatus.Created || status == TaskStatus.Ready || status == TaskStatus.Canceled || status == TaskStatus.Failed || status == TaskStatus.Complete)
                .ToPropertyEx(this, x => x.CanEditContact, true, false, RxApp.MainThreadScheduler);

            this.WhenAnyValue(x => x.TaskStatus, status => status == TaskStatus.Created || status == TaskStatus.Ready || status == TaskStatus.Canceled || status == TaskStatus.Failed || status == TaskStatus.Complete)
                .ToPropertyEx(this, x => x.CanDeleteContact, true, false, RxApp.MainThreadScheduler);

            // Same states as edit minus Created, so a Created task can be edited or deleted but
            // not started; a Running one can only be stopped.
            this.WhenAnyValue(x => x.TaskStatus, status => status == TaskStatus.Ready || status == TaskStatus.Canceled || status == TaskStatus.Failed || status == TaskStatus.Complete)
                .ToPropertyEx(this, x => x.CanStartTask, true, false, RxApp.MainThreadScheduler);

            // WhenAnyValue also emits the current status at once; each true value asks the main
            // window to reposition this contact, and false is ignored by MoveContactInList.
            this.WhenAnyValue(x => x.TaskStatus, status => status == TaskStatus.Running || status == TaskStatus.StopRequestWaiting ||
                                                           status == TaskStatus.Canceled || status == TaskStatus.Failed || status == TaskStatus.Complete)
                .Subscribe(MoveContactInList);

            this.WhenAnyValue(x => x.LastMessageDateTime, time => time > DateTime.MinValue)
                .ToPropertyEx(this, x => x.DateTimeBlockIsVisible, true, false, RxApp.MainThreadScheduler);

            // Connected only after every subscriber above is attached, so none misses a status
            // change; the connection ends when disposables is disposed.
            taskStatusObservable.Connect().DisposeWith(disposables);

            CreateDateTimeObservable();

            // Runs on the task pool; HasParameters ends false when no IParameterService is
            // registered or the contact path is null.
            Observable.Start(() =>
            {
                var parameterService = Locator.Current.GetService<IParameterService>();

                if (Contact.Paths.ContactPath != null)
                {
                    HasParameters = parameterService?.ProjectHasParameter(Contact.Paths.ContactPath) ?? false;
                }
                else
                {
                    HasParameters = false;
                }

            }, RxApp.TaskpoolScheduler);
        }

        /// <summary>
        /// Stores the main window's commands; Edit and Remove dereference theirs without a null
        /// check, so those must be supplied before either runs.
        /// </summary>
        public void SetCommands(ReactiveCommand<string, bool>? removeContactMainWindowCommand, ReactiveCommand<ContactViewModel, Unit>? editContactMainWindowCommand,
            ReactiveCommand<string, Unit>? clearChatHistoryMainWindowCommand, ReactiveCommand<Unit, Unit>? openHistoryFolderMainWindowCommand,
            ReactiveCommand<TaskContactViewModel, Unit>? moveContactInListMainWindowCommand)
        {
            _editContactCommand = editContactMainWindowCommand;
            _removeContactCommand = removeContactMainWindowCommand;
            _clearChatHistoryCommand = clearChatHistoryMainWindowCommand;
            _moveContactInListCommand = moveContactInListMainWindowCommand;
            _openHistoryFolderCommand = openHistoryFolderMainWindowCommand;

            // Switch follows the CanExecute of whichever command is currently assigned. History
            // can be cleared only when that command allows it and the task is Ready, Canceled,
            // Failed or Complete.
            this.WhenAnyValue(x => x._clearChatHistoryCommand!.CanExecute)
                .Switch()
                .CombineLatest(
                    this.WhenAnyValue(x => x.TaskStatus, status => status == TaskStatus.Ready ||
                                                             status == TaskStatus.Canceled ||
                                                             status == TaskStatus.Failed ||
                                                             status == TaskStatus.Complete),
                    (a, b) => a && b)
                .ToPropertyEx(this, x => x.CanClearHistory, true, false, RxApp.MainThreadScheduler);

            // Switch re-subscribes whenever a different command is assigned, so the flag follows
            // the current command's CanExecute.
            this.WhenAnyValue(x => x._openHistoryFolderCommand!.CanExecute)
                .Switch()
                .ToPropertyEx(this, x => x.CanOpenHistoryFolder, true, false, RxApp.MainThreadScheduler);
        }
        
        /// <summary>
        /// Any failure from the main-window command is rethrown as an ArgumentException carrying
        /// the full exception text; only on success are display name and description refreshed from
        /// the reloaded model.
        /// </summary>
        public async Task EditContactAsync()
        {
            try
            {
                await _editContactCommand!.Execute(this);
            }
            catch (Exception e)
            {
                throw new ArgumentException(e.ToString());
            }

            // Contact is reload from Edit Contact command so binding is lost.
            DisplayName = _model.DisplayStyle.DisplayName;
            Description = _model.Description;
        }

        public async Task RemoveContactAsync()
        {
            // The command reports whether the contact was removed; when it was not, this view
            // model tears down its own subscriptions, including the status connection.
            bool removed = await base._removeContactCommand.Execute(_model.DisplayStyle.DisplayName);
            if (!removed)
            {
                disposables.Dispose(); // Dispose it if not removed. It will be removed from removeCommand.
            }
        }

        private async Task ShowParameterWindowImpl()
        {
            // Passes this contact's GUID to whatever handler is registered on the interaction and
            // waits for it to finish.
            await ShowParameterWindow.Handle(ContactGuid);
        }

        private void OpenProjectFolder()
        {
            // Opens the directory that holds the project file, not the file itself.
            ContactHelper.OpenFolder(
                System.IO.Directory.GetParent(Contact.ProjectFilename).FullName);
        }

        public void MoveContactInList(bool activeStatus)
        {
            if (_moveContactInListCommand != null && activeStatus)
            {
                // Execute returns a cold observable, so the empty Subscribe is what actually runs
                // the command.
                _moveContactInListCommand.Execute(this).Subscribe();
            }
        }
    }

}
