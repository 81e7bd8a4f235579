/*
 * Wraps a connection contact for the UI by turning its StatusChanged events into a
 * ConnectionStatus property and deriving from it the flags that enable connecting, disconnecting,
 * task loading, editing, deletion and history clearing. The constructor builds these pipelines and
 * only then connects the shared status stream. SetCommands must later supply the main-window
 * commands that the edit and remove commands forward to, and it adds the history flags.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Statuses;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Runner.Core.ViewModels.Contacts.Connections
{
    public class ConnectionContactViewModel : ContactViewModel
    {
        private readonly bool _reservedFirst = false;
        private readonly bool _reservedSecond = false;
        private readonly bool _reservedThird = false;

        private readonly ConnectionStatus _reservedStatus;
        protected IConnectableObservable<ConnectionStatus> connectionStatusObservable;

        /// <summary>
        /// The model must be castable both to ConnectionContactBase and to IConnectionContact,
        /// because the address and the Contact property cast it.
        /// </summary>
        public ConnectionContactViewModel(IContact model) : base(model)
        {
            // Произвольное отображаемое имя
            DisplayName = _model.DisplayStyle.DisplayName;

            // Адрес файла подключения
            Address = ((ConnectionContactBase)_model).Address;

            // With a null canExecute the command is always executable; the work itself is
            // delegated to whatever command SetCommands stored.
            EditContactCommand = ReactiveCommand.CreateFromTask(EditContactAsync, null, RxApp.MainThreadScheduler);

            RemoveContactCommand = ReactiveCommand.CreateFromTask(RemoveContactAsync, null, RxApp.MainThreadScheduler);

            // Publish shares one event subscription among all the derived properties; no handler
            // is attached to StatusChanged until Connect is called below.
            connectionStatusObservable = Observable.Publish(Observable.Select(Observable.FromEventPattern<ConnectionStatus>(handler => Contact.StatusChanged += handler, handler => Contact.StatusChanged -= handler), pattern => pattern.EventArgs));
            // Contact.Status seeds ConnectionStatus, so the property holds the model's current
            // status before any event fires.
            connectionStatusObservable.ToPropertyEx(this, x => x.ConnectionStatus, Contact.Status, false, RxApp.MainThreadScheduler);

            // Состояние контакта не пригодно для подключения
            this.WhenAnyValue(x => x.ConnectionStatus, (status) => // WhenAnyValue инициирует возвращемое значение при подписке на события обновления объекта.
            {
                return status == ConnectionStatus.NotConnected || status == ConnectionStatus.Connected;
            }).ToPropertyEx(this, x => x.CanDisconnect, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Подключиться к указанному файлу
            this.WhenAnyValue(x => x.ConnectionStatus, (status) =>
            {
                return status == ConnectionStatus.WaitingForConnection;
            }).ToPropertyEx(this, x => x.CanConnect, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Может ли контакт загружать задачи?
            this.WhenAnyValue(x => x.ConnectionStatus, (status) =>
            {
                return status == ConnectionStatus.NotConnected;
            }).ToPropertyEx(this, x => x.CanLoadTasks, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Отображение блока с датой и временем сообщения
            this.WhenAnyValue(x => x.LastMessageDateTime, (time) =>
            {
                // DateTime.MinValue stands for no message time, so the date block stays hidden
                // until a later time is set.
                return time > DateTime.MinValue;
            }).ToPropertyEx(this, x => x.DateTimeBlockIsVisible, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Возможность изменения/обновления контакта
            this.WhenAnyValue(x => x.ConnectionStatus, (status) =>
            {
                return status == ConnectionStatus.WaitingForConnection;
            }).ToPropertyEx(this, x => x.CanEditContact, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Возможность удаления контакта
            this.WhenAnyValue(x => x.ConnectionStatus, (status) =>
            {
                return status == ConnectionStatus.WaitingForConnection || status == ConnectionStatus.UnavailableForConnection;
            }).ToPropertyEx(this, x => x.CanDeleteContact, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Connect runs after every subscriber above is attached, so no early status change is
            // missed; adding it to disposables means disposing them detaches the StatusChanged
            // handler.
            connectionStatusObservable.Connect().DisposeWith(disposables);
            CreateDateTimeObservable();
        }

        /// <summary>
        /// Must be called before EditContactCommand or RemoveContactCommand runs, since both
        /// forward to the commands stored here.
        /// </summary>
        public void SetCommands(ReactiveCommand<string, bool> removeContactMainWindowCommand,
            ReactiveCommand<ContactViewModel, Unit> editContactMainWindowCommand,
            ReactiveCommand<string, Unit> clearChatHistoryMainWindowCommand,
            ReactiveCommand<Unit, Unit> openHistoryfolderMainWindowCommand)
        {
            _editContactCommand = editContactMainWindowCommand;
            _removeContactCommand = removeContactMainWindowCommand;
            _clearChatHistoryCommand = clearChatHistoryMainWindowCommand;
            _openHistoryFolderCommand = openHistoryfolderMainWindowCommand;

            // Возможность очистки истории чата
            this.WhenAnyValue(x => x._clearChatHistoryCommand.CanExecute).Switch().CombineLatest(this.WhenAnyValue(x => x.ConnectionStatus, (status) =>
            {
                return
                  status == ConnectionStatus.NotConnected ||
                  status == ConnectionStatus.WaitingForConnection ||
                  status == ConnectionStatus.UnavailableForConnection;
            }), (a, b) => a & b).ToPropertyEx(this, x => x.CanClearHistory, initialValue: true, scheduler: RxApp.MainThreadScheduler);

            // Switch follows the CanExecute stream of the command the field holds, so the flag
            // tracks that command's availability.
            this.WhenAnyValue(x => x._openHistoryFolderCommand.CanExecute).Switch().ToPropertyEx(this, x => x.CanOpenHistoryFolder, initialValue: true, scheduler: RxApp.MainThreadScheduler);
        }

        #region Private methods

        private async Task EditContactAsync()
        {
            try
            {
                // Awaiting the command's observable waits for its result, so the fields below are
                // refreshed only after the main-window edit completes.
                await _editContactCommand.Execute(this);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as an ArgumentException whose message is the full
                // exception text, and the refresh below is skipped.
                throw new ArgumentException(ex.ToString());
            }

            DisplayName = _model.DisplayStyle.DisplayName;
            Address = ((ConnectionContactBase)_model).Address;
        }

        private async Task RemoveContactAsync()
        {
            // The display name identifies the contact to the main-window command; a false result
            // disposes this view model's subscriptions, including the status event connection.
            if (await _removeContactCommand.Execute(_model.DisplayStyle.DisplayName) == false)
            {
                disposables.Dispose();
            }
        }

        #endregion

        #region Public properties

        public bool CanConnect
        {
            [ObservableAsProperty]
            get;
        }

        public bool CanDisconnect
        {
            [ObservableAsProperty]
            get;
        }

        public bool CanLoadTasks
        {
            [ObservableAsProperty]
            get;
        }

        [Reactive]
        public string Address { get; private set; }

        public ConnectionStatus ConnectionStatus
        {
            [ObservableAsProperty]
            get;
        }

        public IConnectionContact Contact => (IConnectionContact)_model;

        #endregion
    }
}
