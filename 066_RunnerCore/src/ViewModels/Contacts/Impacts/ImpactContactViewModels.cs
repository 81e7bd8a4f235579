using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Statuses;

namespace Runner.Core.ViewModels.Contacts.Impacts
{
    public class ImpactContactViewModel : ContactViewModel
    {
        public ImpactContactViewModel(IImpactContact model) : base(model)
        {
            EditContactCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                if (_editContactCommand != null) await _editContactCommand.Execute(this);
                // The edit may have renamed the contact (as the task and connection view models re-read it).
                DisplayName = _model.DisplayStyle.DisplayName;
            });
            RemoveContactCommand = ReactiveCommand.CreateFromTask(async () => { if (_removeContactCommand != null) await _removeContactCommand.Execute(DisplayName); });
        }

        public void SetCommands(ReactiveCommand<string, bool> removeContactMainWindowCommand,
            ReactiveCommand<ContactViewModel, Unit> editContactMainWindowCommand,
            ReactiveCommand<string, Unit> clearChatHistoryMainWindowCommand,
            ReactiveCommand<Unit, Unit> openHistoryFolderMainWindowCommand)
        {
            _editContactCommand = editContactMainWindowCommand;
            _removeContactCommand = removeContactMainWindowCommand;
            _clearChatHistoryCommand = clearChatHistoryMainWindowCommand;
            _openHistoryFolderCommand = openHistoryFolderMainWindowCommand;
            clearChatHistoryMainWindowCommand.CanExecute.ToPropertyEx(this, x => x.CanClearHistory, true, false, RxApp.MainThreadScheduler);
            openHistoryFolderMainWindowCommand.CanExecute.ToPropertyEx(this, x => x.CanOpenHistoryFolder, true, false, RxApp.MainThreadScheduler);
        }
    }

    public class MasterTaskImpactContactViewModel : ImpactContactViewModel
    {
        public MasterTaskImpactContactViewModel(MasterTaskImpactContact model) : base(model)
        {
            TaskStatus = model.MasterTaskImpactStatus;
            model.StatusChanged += (_, status) => RxApp.MainThreadScheduler.Schedule(() => TaskStatus = status);
            this.WhenAnyValue(x => x.TaskStatus, x => x.IsConnected, (s, c) => c && s is not (MasterTaskImpactStatus.Running or MasterTaskImpactStatus.InQueue or MasterTaskImpactStatus.InProgress))
                .ToPropertyEx(this, x => x.CanStartTask, false, false, RxApp.MainThreadScheduler);
            this.WhenAnyValue(x => x.TaskStatus, x => x.IsConnected, (s, c) => c && s is MasterTaskImpactStatus.Running or MasterTaskImpactStatus.InQueue or MasterTaskImpactStatus.InProgress)
                .ToPropertyEx(this, x => x.CanCancelTask, false, false, RxApp.MainThreadScheduler);
            CreateDateTimeObservable();
        }

        public new MasterTaskImpactContact Contact => (MasterTaskImpactContact)_model;

        [Reactive] public MasterTaskImpactStatus TaskStatus { get; set; }
        [Reactive] public bool IsConnected { get; set; }
        [ObservableAsProperty] public bool CanStartTask { get; }
        [ObservableAsProperty] public bool CanCancelTask { get; }
    }
}
