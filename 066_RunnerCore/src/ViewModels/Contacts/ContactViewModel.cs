using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Visual;

namespace Runner.Core.ViewModels.Contacts
{
    /// <summary>
    /// Base view model of one entry of the contact list: name, icon, unread state and the commands
    /// the main window hands it.
    /// </summary>
    public class ContactViewModel : ViewModelBase
    {
        protected readonly IContact _model;
        protected readonly CompositeDisposable disposables = new();
        protected ReactiveCommand<ContactViewModel, Unit>? _editContactCommand;
        protected ReactiveCommand<string, bool>? _removeContactCommand;
        protected ReactiveCommand<string, Unit>? _clearChatHistoryCommand;
        protected ReactiveCommand<Unit, Unit>? _openHistoryFolderCommand;

        public ContactViewModel(IContact model)
        {
            _model = model;
            IsVisible = true;
            if (model.Paths == null || model.Paths.ContactPath == null)
                model.BuildPaths();
            DisplayName = model.DisplayStyle?.DisplayName;
            Description = model.Description;
            LastMessageDateTime = model.LastMessageDateTime;
            UnreadMessagesCount = model.UnreadMessagesCount;
            ClearContactHistoryCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (_clearChatHistoryCommand != null) await _clearChatHistoryCommand.Execute(DisplayName);
            });
            OpenHistoryFolderCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (_openHistoryFolderCommand != null) await _openHistoryFolderCommand.Execute();
            });
            ShowPropertiesWindowCommand = ReactiveCommand.CreateFromTask(async () => { await ShowParameterWindow.Handle(ContactGuid); });
        }

        public IContact Contact => _model;

        public Guid ContactGuid => _model.Guid;

        public IContactPaths Paths => _model.Paths;

        public DisplayStyle DisplayStyle => _model.DisplayStyle;

        [Reactive] public string? DisplayName { get; set; }
        [Reactive] public string? Description { get; set; }
        [Reactive] public byte[] ContactIcon { get; set; }
        [Reactive] public DateTime LastMessageDateTime { get; set; }
        [Reactive] public DateTime? LastLaunchDateTime { get; set; }
        [Reactive] public DateTime NextLaunchDateTime { get; set; }
        [Reactive] public string LastMessageDateTimeText { get; set; }
        [Reactive] public int UnreadMessagesCount { get; set; }
        [Reactive] public bool HasUnreadMessages { get; set; }
        [Reactive] public bool HasParameters { get; set; }
        [Reactive] public bool HasErrorParameters { get; set; }
        [Reactive] public bool IsVisibleMessageBoxButton { get; set; }
        [Reactive] public bool IsChatVisible { get; set; }
        /// <summary>False while the contact list search hides it.</summary>
        [Reactive] public bool IsVisible { get; set; }

        [ObservableAsProperty] public bool CanUseChat { get; }
        [ObservableAsProperty] public bool DateTimeBlockIsVisible { get; }
        [ObservableAsProperty] public bool CanEditContact { get; }
        [ObservableAsProperty] public bool CanDeleteContact { get; }
        [ObservableAsProperty] public bool CanClearHistory { get; }
        [ObservableAsProperty] public bool CanOpenHistoryFolder { get; }

        public ReactiveCommand<Unit, Unit> EditContactCommand { get; protected set; }
        public ReactiveCommand<Unit, Unit> RemoveContactCommand { get; protected set; }
        public ReactiveCommand<Unit, Unit> ClearContactHistoryCommand { get; protected set; }
        public ReactiveCommand<Unit, Unit> OpenHistoryFolderCommand { get; protected set; }
        public ReactiveCommand<Unit, Unit> ShowPropertiesWindowCommand { get; protected set; }

        public bool IsId(Guid id) => ContactGuid == id;

        /// <summary>
        /// Follows the contact's last message time, and shows it as a short text (time today, date otherwise).
        /// </summary>
        protected void CreateDateTimeObservable()
        {
            _model.LastMessageDateTimeChanged += (_, time) => RxApp.MainThreadScheduler.Schedule(() => LastMessageDateTime = time);
            this.WhenAnyValue(x => x.LastMessageDateTime)
                .Subscribe(time => LastMessageDateTimeText = time == DateTime.MinValue ? string.Empty
                    : time.Date == DateTime.Today ? time.ToString("t") : time.ToString("d"))
                .DisposeWith(disposables);
        }

        /// <summary>
        /// Refreshes the launch times shown for the contact.
        /// </summary>
        public void LoadingLaunches()
        {
            if (_model is global::Runner.Core.Contacts.Tasks.ITaskContact task)
            {
                LastLaunchDateTime = task.LastLaunchDateTime;
                NextLaunchDateTime = task.NextLaunchDateTime;
            }
            LastMessageDateTime = _model.LastMessageDateTime;
        }

        public override string ToString() => DisplayName ?? string.Empty;
    }
}
