/*
 * Holds the main window view model's bindable state and the helpers that turn typed chat input
 * into work. The state covers the contact list, reactive commands, view interactions, default
 * command arguments and message-box visibility flags. A plain message for a task contact goes to
 * the communicator activity server and then to the current chat. A chat action command first
 * refreshes the contact-searching service, then resolves its target contact and builds its args,
 * checks the target project's parameters, and runs in the background if the service allows it. A
 * talking command is built with the settings language and awaited directly. The remaining helpers
 * read the first few chat messages to decide when the message-box button appears, and match master
 * task impacts by id and master guid.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Localization;
using Runner.Core.Managers;
using Runner.Core.MessageBox;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Parameters;
using Runner.Core.Models.Settings;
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
using Runner.Core.ViewModels.Messages;
using Robot.Core;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.ChatCommands.ActionCommands;
using Runner.Logging;

namespace Runner.Core.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
{
   public ReadOnlyObservableCollection<ContactViewModel> Contacts => _contactListOutput;
   
   /// <summary>
   /// Uses LINQ First, so reading this throws InvalidOperationException when no
   /// RunnerContactViewModel is in the list.
   /// </summary>
   public ContactViewModel RunnerContact => Contacts.First(x => x is RunnerContactViewModel);

   public ReactiveCommand<Unit, Unit> AddLocalProjectReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> AddEvvivioMasterConnectionReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> OpenEvvivioMasterProjectsWindowReactiveCommand { get; }
   /// <summary>
   /// These chat-command properties have private setters, so they are assigned after construction
   /// rather than only in an initializer.
   /// </summary>
   public ReactiveCommand<IChatCommandArgs, Unit> StartTaskReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> StopTaskReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> StartTaskImpactReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> StopTaskImpactReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> ConnectReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> DisconnectReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> LoadTasksReactiveCommand { get; private set; }
   public ReactiveCommand<IChatCommandArgs, Unit> LoadTasksFromAnyAvailableMasterReactiveCommand { get; private set; }
   public ReactiveCommand<string, Unit> SendMessageToChatReactiveCommand { get; }
   public ReactiveCommand<ContactViewModel, Unit> EditContactReactiveCommand { get; }
   public ReactiveCommand<TaskContactViewModel, Unit> MoveContactWithPriorityReactiveCommand { get; }
   public ReactiveCommand<string, bool> RemoveContactReactiveCommand { get; }
   public ReactiveCommand<string, Unit> ClearChatHistoryReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> OpenHistoryFolderReactiveCommand { get; }
    public ReactiveCommand<Unit, Unit> OpenSettingsReactiveCommand { get; }
    public ReactiveCommand<Unit, Unit> LoadPartialHistoryReactiveCommand { get; }
    public ReactiveCommand<Unit, Unit> LoadAllContactsReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> ShowCommandsPanelReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> HideCommandsPanelReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> MessageBoxReactiveCommand { get; }
   public ReactiveCommand<string, Unit> SetSelectedFilePathCommand { get; }
   public ReactiveCommand<Unit, Unit> HideMasterTaskImpactContactsReactiveCommand { get; } 
   /// <summary>
   /// Private, unlike its neighbours, so only this class can push a new impact list through it.
   /// </summary>
   private ReactiveCommand<List<MasterTaskImpactInfo>, Unit> UpdateMasterTaskImpactContactsReactiveCommand { get; }
   public ReactiveCommand<Unit, Unit> ClearSearchCommand { get; }
   
   public Interaction<int, Unit> SwitchSelectedContactInteraction { get; }
   public Interaction<FileDialogArgs, string> ShowFileDialogInteraction { get; }
   public Interaction<AllSettingsWindowData, AllSettingsWindowData> ShowSettingsDialogInteraction { get; }
   public Interaction<MessageBoxArgs, DialogResult> ShowMessageBoxInteraction { get; }
   public Interaction<MessageBoxArgsWithOption, DialogResult> ShowMessageBoxWithCheckboxInteraction { get; }
   public Interaction<LocalTaskContact, LocalTaskContact> EditLocalTaskContactInteraction { get; }
   public Interaction<MasterTaskContact, MasterTaskContact> EditMasterTaskContactInteraction { get; }
   public Interaction<MasterTaskImpactContact, MasterTaskImpactContact> EditMasterTaskImpactContactInteraction { get; }
   public Interaction<MasterConnectionContact, MasterConnectionContact> EditMasterConnectionContactInteraction { get; }
   public Interaction<MasterConnectionContact, MasterConnectionContact> ShowMasterConnectionWindowInteraction { get; }
   public Interaction<MasterTasksViewModel, MasterTasksViewModel> ShowMasterProjectsInteraction { get; }
   public Interaction<bool, Unit> ChangeCommandsIconInteraction { get; }
   public Interaction<Unit, Unit> RunSendAnimationInteraction { get; }
   public IContactService ContactService { get; }
   public IRobotLaunchService RobotLaunchService { get; }
   
   public ISettings Settings { get; }
   public IRobotExtended Robot { get; }
   public ICommandExecutionService CommandExecutionService { get; }
   
   [Reactive]
   public string? ContactsSearchString { get; set; }
   [Reactive]
   public ContactViewModel? SelectedContactViewModel { get; private set; }
   [Reactive]
   public ChatViewModel? ActiveChatViewModel { [ObservableAsProperty] get; private set; }
   [Reactive]
   public string? ChatMessage { get; set; }
   [Reactive]
    public bool AreVisibleConnectionCommands { get; set; }
   [Reactive] 
    public bool AreVisibleTaskCommands {get;set;}
   [Reactive]
    public bool AreVisibleTaskImpactCommands {get;set;}
   [Reactive]
   public bool IsVisibleCommandsPanel { get; set; }
    [Reactive]
    public bool IsSendMessageButtonEnabled { get; set; }

    #region CommandParameters
    /// <summary>
    /// Each default-args property holds arguments prebuilt for one command, so the command can run
    /// without parsing a typed message.
    /// </summary>
    [Reactive]
    public StartTaskArgs? DefaultStartTaskArgs { get; set; }
    [Reactive]
    public StopTaskArgs? DefaultStopTaskArgs { get; set; }
    [Reactive]
    public ConnectArgs? DefaultConnectArgs { get; set; }
    [Reactive]
    public DisconnectArgs? DefaultDisconnectArgs { get; set; }
    [Reactive]
    public LoadTasksArgs? DefaultLoadTasksArgs { get; set; }
    /// <summary>
    /// Filled by RefreshDefualtLoadingTasksArgs from the last LoadTasksCommand it finds.
    /// </summary>
    [Reactive]
    public LoadTasksArgs? DefaultLoadTasksFromAnyAvailableMasterArgs { get; set; }
    [Reactive]
    public StartTaskImpactArgs? DefaultStartTaskImpactArgs {get;set;}
    [Reactive]
    public CancelTaskImpactArgs? DefaultCancelTaskImpactArgs {get;set;}
    #endregion

    #region MessageBox
    [Reactive] 
    public bool IsVisibleMessageBoxButtonProperty { get;set; }
    [Reactive]
    public bool IsChatVisibleProperty { get;set; }
    #endregion

    #region MessageBoxObservableProperties
    /// <summary>
    /// Fody's ObservableAsProperty weaving makes these read-only, so their values come from an
    /// observable helper and not from a setter.
    /// </summary>
    [ObservableAsProperty]
    public bool IsVisibleMessageBoxButton { get; }
    [ObservableAsProperty] 
    public bool IsChatVisible{get;}


    #endregion
   
    public ViewModelActivator Activator { get; }

       private async Task SendMessageToTaskContact(string originalUserMessage)
        {
            // The communicator server gets the raw text tagged "InputBox" before the message is
            // built and sent to the current contact.
            CommunicatorActivityServerFactory.GetServer().Send(new CommunicatorMessage() {Text = originalUserMessage, TypeMessage = "InputBox"} );
            await _messagesManager.MakeAndSendUserMessage(originalUserMessage, MessageReceiverContactType.Current);
        }

        private async Task ExecuteChatActionCommandFromMessage(IChatActionCommand actionCommand, string originalUserMessage)
        {
            CommandExecutionService.Services.ContactSearchingService.UpdateAllContactsAndChatsInService(
                _chatViewModels.ToList(), Contacts.ToList());
            var targetContact = CommandExecutionService.Services.ContactSearchingService
                .FindTargetContact(originalUserMessage, SelectedContactViewModel);
        
            // Args are built from the message as typed (the input box is cleared by now). The
            // Robot is passed as the only extra argument.
            actionCommand.CreateArgs(originalUserMessage, SelectedContactViewModel.ContactGuid, targetContact.ContactGuid,
                new List<object?> { Robot });
        
            // The event subscription is disposed in the finally block when the command does not
            // run, and by the running command itself once execution finishes.
            var disposable = SubscribeToCommandEvent(actionCommand);
            
            try
            {
                if (_parameterService != null)
                {
                    // ContactPath is read through a null-conditional, so a contact without Paths
                    // passes null to ProjectHasParameter.
                    if (_parameterService.ProjectHasParameter(targetContact.Contact.Paths?.ContactPath))
                    {
                        ProjectParameters projectParameters =
                            await _parameterService.LoadParametersAsync(targetContact.Contact.Paths?.ContactPath);
                        // A null parameters result counts as no error, and the command goes on to
                        // CanRunCommand.
                        if (projectParameters?.HasError ?? false)
                        {
                            // On a parameter error the typed message is still echoed to the
                            // current chat, followed by a runner-only error. The return skips the
                            // command, and the outer finally disposes the event subscription.
                            await _messagesManager.MakeAndSendUserMessage(originalUserMessage, MessageReceiverContactType.Current);
                            await _messagesManager.MakeAndSendRunnerMessageToChatOnly(ChatMessageBuilder.ParameterHasError());
                            return;
                        }
                    }
                }

                // The command runs on a background thread and is not awaited, so the chat stays
                // free while it runs; the subscription above is disposed when execution finishes.
                if(await CommandExecutionService.CanRunCommand(actionCommand))
                {
                    // Ownership moves to a local: with disposable set to null, the outer finally's
                    // disposable?.Dispose() does nothing, and the background task's finally
                    // disposes the subscription exactly once.
                    var subscription = disposable;
                    disposable = null;
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            await actionCommand.Execute(CommandExecutionService);
                        }
                        catch (Exception ex)
                        {
                            // The task is discarded, so an exception would otherwise go
                            // unobserved; it is logged and the subscription is still disposed.
                            RunnerLogger.Error(ex);
                        }
                        finally
                        {
                            subscription.Dispose();
                        }
                    });
                }
            }
            finally
            {
                disposable?.Dispose();
            }
        }

        private async Task ExecuteChatTalkingCommandFormMessage(IChatTalkingCommand talkingCommand, string originalUserMessage)
        {
            // Talking commands get the configured language and an empty extra-argument list,
            // unlike action commands, which get the Robot.
            talkingCommand.CreateArgs(originalUserMessage, _settingsModel.Language, new List<object> { });
            
            // Unlike action commands, a talking command is awaited here, so the caller waits for
            // it to finish.
            if (await CommandExecutionService.CanRunCommand(talkingCommand))
            {
                await talkingCommand.Execute(CommandExecutionService);
            }
        }

       /// <summary>
       /// Builds the default args for loading from any master (the refresh icon, enabled while a
       /// master is connected). It uses the first connected master connection, or falls back to the
       /// runner contact. If several LoadTasksCommand entries exist, the last one's args win.
       /// </summary>
       private void RefreshDefualtLoadingTasksArgs()
       {
           foreach (var command in CommandExecutionService.AllCommands)
           {
               if (command is LoadTasksCommand loadTasksCommand)
               {
                   var contactViewModel = Contacts.FirstOrDefault(x => 
                                              x is ConnectionContactViewModel { Contact: IConnectionContact { Status: ConnectionStatus.Connected } }) ?? RunnerContact;
                   loadTasksCommand.CreateDefaultArgs(contactViewModel.Contact, new List<object?>());
                   // The as cast leaves the default null when the command's args are not
                   // LoadTasksArgs.
                   DefaultLoadTasksFromAnyAvailableMasterArgs = loadTasksCommand.CommandArgs as LoadTasksArgs;
               }
           }
       }

       /// <summary>
       /// Sends the chosen path through the normal chat send path and returns Unit to fit the
       /// command's signature.
       /// </summary>
       private async Task<Unit> SetSelectedFilePathImpl(string pathFile)
        {
            await SendMessageToChatAsync(pathFile);
            return Unit.Default;
        }

        /// <summary>
        /// The checks run in order and the first match decides. For example, a runner contact with
        /// count 3 whose messages 1 and 2 are the hello and license-error texts gives false. A
        /// runner with any other count falls through to the later checks.
        /// </summary>
        private bool CanShowMessageBoxButton(int count)
        {
            // An empty chat never shows the button, which also keeps the index reads in the
            // helpers below from running on an empty list.
            if (ActiveChatViewModel.Messages.Count == 0)
            {
                return false;
            }

            if (SelectedContactViewModel is LocalTaskContactViewModel)
            {
                // A local task contact needs more than three messages. With exactly three it stays
                // hidden, and the later checks are never reached.
                return ActiveChatViewModel.Messages.Count > 3;
            }

            if (SelectedContactViewModel is RunnerContactViewModel)
            {
                switch (count)
                {
                    case 2:
                        // With two messages, the button is hidden only when message 1 is the
                        // runner's hello text.
                        return !IsHelloMessage();
                    case 3:
                        return !(IsHelloMessage() && IsLicenseErrorMessage());
                }
            }

            // Tasks in status New and impacts still InProcessing never show the button, whatever
            // the message count.
            if (SelectedContactViewModel is TaskContactViewModel { TaskStatus: TaskStatus.New })
            {
                return false;
            }

            if (SelectedContactViewModel is MasterTaskImpactContactViewModel { TaskStatus: MasterTaskImpactStatus.InProcessing })
            {
                return false;
            }

            // Fallback: hidden only when the single message is the runner's empty-history text;
            // otherwise shown.
            return !(count == 1 && IsEmptyHistoryMessage());
        }

        /// <summary>
        /// Both sides drop "\r\n" before comparing, so the check ignores CRLF line breaks but not
        /// lone "\n" ones. It reads index 0, so the chat must have at least one message.
        /// </summary>
        private bool IsEmptyHistoryMessage()
        {
            var firstMessage = ActiveChatViewModel.Messages[0];
            return firstMessage.SenderType == MessageSenderType.Runner
                   && firstMessage.TextMessage.Replace("\r\n", string.Empty) ==
                   Resources.ChatViewModel_EmptyHistory.Replace("\r\n", string.Empty);
        }

        private bool IsHelloMessage()
        {
            // Reads index 1, so it is only safe when there are at least two messages, as the count
            // 2 and 3 cases ensure.
            var message = ActiveChatViewModel.Messages[1];
            return message.SenderType == MessageSenderType.Runner
                   && message.TextMessage.Replace("\r\n", string.Empty) ==
                   Resources.SelectedRunnerContact_HelloMessage.Replace("\r\n", string.Empty);
        }

        private bool IsLicenseErrorMessage()
        {
            // Reads index 2, so it needs at least three messages. In the count 3 case the &&
            // evaluates it only after the hello check passes.
            var message = ActiveChatViewModel.Messages[2];
            return message.SenderType == MessageSenderType.Runner
                   && message.TextMessage.Replace("\r\n", string.Empty) ==
                   Resources.ChatMessageBuilder_LicenseError.Replace("\r\n", string.Empty);
        }

        /// <summary>
        /// Uses First, so it throws when no chat shares the contact's guid; every contact is
        /// expected to have a chat.
        /// </summary>
        private ChatViewModel GetChatViewModel(ContactViewModel contactViewModel) =>
            _chatViewModels.First(chatViewModel => contactViewModel.ContactGuid == chatViewModel.ContactGuid);

        private void
            UpdateAllContactsAndChatsTasksForMasterTaskImpactsAfterDelay(
                int secondsDelay)
        {
            // Passes the live collections, not the ToList snapshots used in
            // ExecuteChatActionCommandFromMessage, before asking the master manager, if any, to
            // refresh impact contacts.
            CommandExecutionService.Services.ContactSearchingService.UpdateAllContactsAndChatsInService(
                _chatViewModels, Contacts);
            _masterManager?.UpdateMasterTaskImpactContacts();
        }

        /// <summary>
        /// Both fields must match, since the same task id can exist on different master
        /// connections.
        /// </summary>
        internal static bool IsSameMasterTaskImpactInfo(MasterTaskImpactInfo info, MasterTaskImpactContact contact)
        {
            return info.TaskId == contact.IdInMaster && info.MasterGuid == contact.MasterConnectionGuid;
        }

        /// <summary>
        /// True only when the flag is true and ContactAnyBusyStatus() returns false, so a busy
        /// contact keeps the close option hidden.
        /// </summary>
        private bool CanVisibleCloseMessageBox(bool x)
        {
            return x == true && ContactAnyBusyStatus() == false;
        }
}
