using Runner.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Tasks;
using Runner.Core.InterfaceOptions;
using Runner.Core.Models.ChatCommands;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.ChatCommands.ActionCommands;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Parameters;
using Runner.Core.Services;
using Runner.Core.Statuses;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Core.ViewModels.Parameters;
using Splat;

namespace Runner.Core.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
{
    /// <summary>
    /// Bridges the command's UserInterfaceStateChanged event into an observable on the UI scheduler
    /// and shows or hides the commands panel to match each state. The caller must dispose the
    /// result to detach the handler.
    /// </summary>
    private IDisposable SubscribeToCommandEvent(IChatActionCommand command) =>
        Observable
            .FromEventPattern<UserInterfaceOptions>(
                handler => command.UserInterfaceStateChanged += handler,
                handler => command.UserInterfaceStateChanged -= handler,
                RxApp.MainThreadScheduler)
            .Select(x => x.EventArgs)
            .Subscribe(args =>
            {
                Observable.Return(System.Reactive.Unit.Default).InvokeCommand(args.AreVisibleCommands ? ShowCommandsPanelReactiveCommand : HideCommandsPanelReactiveCommand);
            });

    public async Task OnClickMessageBoxButtonAsync()
    {
        // Runs off the UI thread so sending to the activity server does not block the window.
        await Task.Run(async () =>
        {
            var activityServer = CommunicatorActivityServerFactory.GetServer();
            activityServer?.Send(CommunicatorMessage.DefaultMessage);
            await SendNotificationForRunnerContact(activityServer);
        });
    }

    /// <summary>
    /// Only posts the "user continued" message when the launch came from the runner contact and the
    /// task contact is found with a display name; with no server, nothing is sent.
    /// </summary>
    private async Task SendNotificationForRunnerContact(CommunicatorActivityServer? activityServer)
    {
        var isRunner = _contactList.Items.FirstOrDefault(x => x.ContactGuid == activityServer?.ContactSourceGuid) is RunnerContactViewModel;
        var contactTask = _contactList.Items.FirstOrDefault(x => x.ContactGuid == activityServer?.ContactTaskGuid);
        if (isRunner && activityServer is not null && contactTask is not null && contactTask.DisplayName is not null)
        {
            await _messagesManager.MakeAndSendActivityRunnerUserContinueMessage(contactTask.DisplayName, activityServer.LaunchId);
        }
    }

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task OpenSettingsAsync()
    {
        var mainWindow = Locator.Current.GetService<Windows.Views.MainWindow>();
        if (mainWindow is not null)
        {
            var settingWindowViewModel = new SettingWindowViewModel(_messagesManager);
            var settingWindow = new Windows.Views.SettingWindow
            {
                DataContext = settingWindowViewModel
            };
            // The view model is filled before the dialog opens, so the window shows loaded
            // settings at once.
            await settingWindowViewModel.UpdateViewModelAsync();
            WindowOpeningService.OpenWindowAsDialog(settingWindow);
        }
    }
#endif

    private async Task SendMessageToChatAsync(string chatMessage)
    {
        _sentMessageIndex = -1;
        // An empty message is still sent to a task that is waiting, so the user can answer a
        // robot's question with an empty value; for every other contact it is ignored.
        if (string.IsNullOrWhiteSpace(chatMessage) &&
            SelectedContactViewModel?.Contact is not ITaskContact { Status: TaskStatus.Waiting })
        {
            return;
        }

        // Runs on the UI thread because it touches bound properties; the rest of this method may
        // continue off the UI thread after the ConfigureAwait(false) awaits below.
        RxApp.MainThreadScheduler.Schedule(() =>
        {
            // Сбрасываем значение только в случае отправки сообщения не дочери задачи
            if (SelectedContactViewModel is not TaskContactViewModel)
            {
                ChatMessage = String.Empty;
            }

#if RUNNER_FOREIGN_WINDOW_DESIGN // system-message bar of another design; consumed nowhere
            // The latest system message is republished unless the selected connection differs from
            // the contact the messages manager is currently on.
            if (SelectedContactViewModel is not ConnectionContactViewModel ||
                SelectedContactViewModel.Contact.Paths.ContactPath ==
                _messagesManager.CurrentContact.Paths?.ContactPath)
            {
                if (_messagesManager.GetMessages().Any())
                {
                    SystemMessageViewModel = _messagesManager.GetMessages().Last();
                    SystemMessageChangedSubject.OnNext(SystemMessageViewModel);
                }
            }
#endif
        });

        if (SelectedContactViewModel is CustomContactViewModel customContactViewModel)
        {
            IsSendMessageButtonEnabled = false;
            // Fire-and-forget: the send button stays disabled until SendMessageToCustomContact
            // re-enables it in its finally block.
            Task.Run(() => SendMessageToCustomContact(customContactViewModel, chatMessage));
            
            RxApp.MainThreadScheduler.Schedule(() => { customContactViewModel.LoadingLaunches(); });
        }
        else if (SelectedContactViewModel is TaskContactViewModel { TaskStatus: TaskStatus.Waiting } taskViewModel)
        {
            // A waiting task receives the text as the answer to its pending prompt, and the runner
            // contact is then told that the user continued.
            await SendMessageToTaskContact(chatMessage).ConfigureAwait(false);
            var activityServer = CommunicatorActivityServerFactory.GetServer();
            await SendNotificationForRunnerContact(activityServer);
            RxApp.MainThreadScheduler.Schedule(() =>
            {
                taskViewModel.LoadingLaunches();
            });
        }
        else
        {
            // The search service needs the current chats and contacts before FindTargetContact,
            // otherwise the message could be routed to a stale contact.
            CommandExecutionService.Services.ContactSearchingService.UpdateAllContactsAndChatsInService(
                _chatViewModels, Contacts);
            var targetContact = CommandExecutionService.Services.ContactSearchingService.FindTargetContact(chatMessage, SelectedContactViewModel);

            // Text that is not a recognised command is posted as a plain user message.
            if (!CommandExecutionService.TryAnalyzeMessage(chatMessage, MessageSenderType.User, targetContact.Contact, out var chatCommand))
            {
                await _messagesManager.MakeAndSendUserMessage(chatMessage);
                return;
            }

            if (chatCommand is IChatActionCommand chatActionCommand)
            {
                chatActionCommand.CreateArgs(chatMessage, SelectedContactViewModel.ContactGuid,
                    targetContact.ContactGuid, new List<object> { Robot });
                // The subscription lives only while the command runs, so panel show/hide requests
                // from the command are honoured only during execution.
                using (var subscription = SubscribeToCommandEvent(chatActionCommand))
                {
                    await ExecuteChatActionCommandFromMessage(chatActionCommand, chatMessage).ConfigureAwait(false);
                }
            }
            else if (chatCommand is IChatTalkingCommand chatTalkingCommand)
            {
                await ExecuteChatTalkingCommandFormMessage(chatTalkingCommand, chatMessage);
            }
        }
    }
#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    /// <summary>
    /// Opens the master edit dialog for a copy made from the runner contact; nothing opens if the
    /// copy or the window cannot be obtained.
    /// </summary>
    private async Task AddNewMasterConnectionImpl()
    {
        var connection =
            await _contactConnectionService.DuplicateAsync<MasterConnectionContact, MasterConnectionContactViewModel>(
                RunnerContact);
        var window = Splat.Locator.Current.GetService<EditMasterWindow>();
        if (connection is not null && window is not null)
        {
            var viewModel = Locator.Current.CreateScopedViewModel<MasterWindowViewModel, EditMasterWindowViewModel,
                MasterConnectionContactViewModel>(_messagesManager, _processManager, connection);
            viewModel.ChosenPath += TerminalProcessManager.ViewModelOpening;
            window.DataContext = viewModel;
            WindowOpeningService.OpenWindowAsDialog(window);
        }
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task OpenEvvivioMasterProjectsWindow()
    {
        var window = Locator.Current.GetService<EvvivioMasterProjectsWindow>();
        if (window is not null)
        {
            // Both lookups finish before the view model is built, which needs the contacts and the
            // active connection up front.
            var contactViewModels = await GetEvvivioMasterContactsAsync();
            var currentConnection = await GetActiveMasterConnection();
            var viewModel = new EvvivioMasterProjectsWindowViewModel(contactViewModels,
                SelectedProjectChoosingOptions, EvvivioMasterUriPath, currentConnection);
            window.DataContext = viewModel;
            WindowOpeningService.OpenWindowAsDialog(window);
        }
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task ChooseLocalEvvivioProjectImpl()
    {
        var connection = Locator.Current.GetRequiredService<ChoosingProjectService>();
        if (await connection.TryFindLocalProjectAsync(
                RunnerVersion,
                async r => await  _messagesManager.MakeAndSendCustomRunnerMessageAsync(r)))
        {
            // Recent contacts are refreshed only when a local project was actually found.
            await _recentTabViewModel.UpdateRecentContactsAsync();
        }
    }
#endif

    private async Task LoadChatHistoryAndLaunchesAsync()
    {
        var connectionContactViewModel = SelectedContactViewModel as ConnectionContactViewModel;
        var taskViewModel = SelectedContactViewModel as TaskContactViewModel;
        // A contact in error state gets only an error message; history, launches, licence and
        // parameter checks are skipped.
        if (taskViewModel is { TaskStatus: TaskStatus.Error } ||
            connectionContactViewModel is { ConnectionStatus: ConnectionStatus.Error })
        {
            await _messagesManager.MakeAndSendRunnerMessageToChatOnly(Localization.Resources
                .MainWindowViewModel_ContactLoadingError);
            return;
        }

        try
        {
            // если вдруг есть какие-то ошибки при работе с файлами
            await _messagesManager.LoadPartialChatHistoryAsync(SelectedContactViewModel, ActiveChatViewModel);
            await LoadLaunchesAsync();
        }
        catch
        {
        }

        if (SelectedContactViewModel.ContactGuid.Equals(RunnerContact.ContactGuid) && !CheckLicense())
        {
            await _messagesManager.MakeAndSendRunnerMessageToChatOnly(ChatMessageBuilder.LicenseError());
        }

        if (connectionContactViewModel is not null &&
            !connectionContactViewModel.Contact.PasswordHashCanDecrypted)
        {
            await _messagesManager.MakeAndSendRunnerMessageToChatOnly(
                Localization.Resources.MainWindowViewModel_ConnectionPasswordError);
        }

        if (_parameterService is not null &&
            _parameterService.ProjectHasParameter(SelectedContactViewModel.Contact.Paths?.ContactPath))
        {
            ParametersViewModel? parametersViewModel = Locator.Current.GetService<ParametersViewModel>();
            if (parametersViewModel is not null)
            {
                await parametersViewModel.UpdateParametersAsync(SelectedContactViewModel.Contact);
                var paramProj = await _parameterService.LoadParametersAsync(SelectedContactViewModel.Contact.Paths?.ContactPath);
                if (paramProj is not null)
                {
                    if (paramProj.HasError)
                    {
                        await _messagesManager.MakeAndSendRunnerMessageToChatOnly(ChatMessageBuilder.ParameterHasError());
                        // Setting this flag before the startup check stops the parameter window
                        // from opening for a project whose parameters failed to load.
                        SelectedContactViewModel.HasErrorParameters = true;
                    }

                    if (paramProj.IsStartup && !SelectedContactViewModel.HasErrorParameters)
                    {
                        await _messagesManager.MakeAndSendRunnerOpenWindowMessage();
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any task is waiting for input or in Element status; false when the contact list
    /// output is null.
    /// </summary>
    private bool ContactAnyBusyStatus() =>
        _contactListOutput?.Any(x =>
            x is TaskContactViewModel
            {
                TaskStatus: TaskStatus.Waiting
                    or TaskStatus.Element
            }) ?? false;

    /// <summary>
    /// Refreshes the default arguments of the commands that apply to the given contact type. Other
    /// contact types keep their previous defaults.
    /// </summary>
    public void BuildCommandsArgs(ContactViewModel vm)
    {
        switch (vm)
        {
            case RunnerContactViewModel:
                RefreshDefualtLoadingTasksArgs();
                break;
            case TaskContactViewModel:
                foreach (var command in CommandExecutionService.AllCommands)
                {
                    switch (command)
                    {
                        case StartTaskCommand startCommnad:
                            startCommnad.CreateDefaultArgs(vm.Contact, new List<object> {Robot});
                            DefaultStartTaskArgs = (StartTaskArgs)startCommnad.CommandArgs;
                            break;
                        case StopTaskCommand stopCommand:
                            stopCommand.CreateDefaultArgs(vm.Contact, new List<object> { });
                            DefaultStopTaskArgs = (StopTaskArgs)stopCommand.CommandArgs;
                            break;
                        default:
                            break;
                    }
                }

                break;
            case ConnectionContactViewModel:
                foreach (var command in CommandExecutionService.AllCommands)
                {
                    switch (command)
                    {
                        case ConnectCommand connectCommand:
                            connectCommand.CreateDefaultArgs(vm.Contact, new List<object>());
                            DefaultConnectArgs = connectCommand.CommandArgs as ConnectArgs;
                            break;
                        case DisconnectCommand disconnectCommand:
                            disconnectCommand.CreateDefaultArgs(vm.Contact, new List<object>());
                            DefaultDisconnectArgs = disconnectCommand.CommandArgs as DisconnectArgs;
                            break;
                        case LoadTasksCommand loadTasksCommand:
                            loadTasksCommand.CreateDefaultArgs(vm.Contact, new List<object>());
                            DefaultLoadTasksArgs = loadTasksCommand.CommandArgs as LoadTasksArgs;
                            // Set here from the selected connection, then replaced below by the
                            // first online master when one exists.
                            DefaultLoadTasksFromAnyAvailableMasterArgs = loadTasksCommand.CommandArgs as LoadTasksArgs;
                            break;
                        default:
                            break;
                    }
                }

                break;
            case MasterTaskImpactContactViewModel:
                foreach (var command in CommandExecutionService.AllCommands)
                {
                    switch (command)
                    {
                        case StartTaskImpactCommand startTaskImpactCommand:
                            startTaskImpactCommand.CreateDefaultArgs(vm.Contact, new List<object>());
                            DefaultStartTaskImpactArgs = startTaskImpactCommand.CommandArgs as StartTaskImpactArgs;
                            break;
                        case CancelTaskImpactCommand cancelTaskImpactCommand:
                            cancelTaskImpactCommand.CreateDefaultArgs(vm.Contact, new List<object>());
                            DefaultCancelTaskImpactArgs = cancelTaskImpactCommand.CommandArgs as CancelTaskImpactArgs;
                            break;
                        default:
                            break;
                    }
                }

                break;
        }

        // Whatever contact is selected, loading tasks from any master defaults to the first online
        // master connection; with none online, the previous value is kept.
        ContactViewModel? firstOnlineMasterVM = _contactListOutput.FirstOrDefault(x =>
            x is MasterConnectionContactViewModel
            {
                ConnectionStatus: ConnectionStatus.Online
            });
        foreach (var command in CommandExecutionService.AllCommands)
            if (command is LoadTasksCommand loadTasks && firstOnlineMasterVM is not null)
            {
                loadTasks.CreateDefaultArgs(firstOnlineMasterVM.Contact, new List<object>());
                DefaultLoadTasksFromAnyAvailableMasterArgs = loadTasks.CommandArgs as LoadTasksArgs;
            }
    }

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task ShowCommandsPanelAsync()
    {
        // The panel is made visible before it is filled, and on hiding it is cleared before it is
        // hidden, so the panel is never shown empty or hidden mid-update.
        IsVisibleCommandsPanel = true;
        await _commandsPanelManipulator.UpdateCommandsPanelOnShowingAsync(SelectedContactViewModel);
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task HideCommandsPanelAsync()
    {
        await _commandsPanelManipulator.UpdateCommandsPanelOnHidingAsync();
        IsVisibleCommandsPanel = false;
    }
#endif

    private async Task<bool> ValidatePath(string projectPath)
    {
        // Only paths ending in a task or connection project extension, or in .json, .txt or .py,
        // are accepted.
        if (!projectPath.EndsWithAny(RunnerProtocol.TASK_PROJECT, RunnerProtocol.CONNECTION_PROJECT,
                FileProtocol.JSON_FILE, FileProtocol.TXT_FILE, FileProtocol.PY_FILE))
        {
            await _messagesManager.MakeAndSendRunnerMessageToChatOnly("Путь к проекту невалиден");
            return false;
        }

        return true;
    }

    private void ActivityConnection_RobotStopOrException(object? sender, bool isRobotStop)
    {
        var activityServer = CommunicatorActivityServerFactory.GetServer();
        // First throws if no contact matches the server's task GUID; these handlers assume the
        // task is still in the list.
        var contactTask = _contactList.Items.First(x => x.ContactGuid == activityServer.ContactTaskGuid);
        var contactTaskVM = (TaskContactViewModel)contactTask;
        if (isRobotStop)
        {
            // A robot stopped by the user becomes Canceled; any other end is treated as Failed.
            contactTaskVM.Contact.SetCanceledStatus();
        }
        else
        {
            contactTaskVM.Contact.SetFailedStatus();
        }

        IsChatVisibleProperty = false;
        IsVisibleMessageBoxButtonProperty = false;
        contactTask.IsVisibleMessageBoxButton = false;
        contactTask.IsChatVisible = false;
    }

    private void ActivityConnection_AnswerMessage(object? sender, CommunicatorMessage runnerMessage)
    {
        var activityServer = CommunicatorActivityServerFactory.GetServer();
        var contactTask = _contactList.Items.First(x => x.ContactGuid == activityServer.ContactTaskGuid);
        if (!activityServer.RobotStopped)
        {
            var contactTaskVM = (TaskContactViewModel)contactTask;
            // The task goes back to Running only if it was waiting on this prompt and the robot
            // has not stopped.
            if (contactTaskVM.TaskStatus == TaskStatus.Waiting)
            {
                contactTaskVM.Contact.SetRunningStatus();
            }
        }

        // The prompt is answered, so the chat input and the message-box button are hidden for both
        // the window and the task.
        IsChatVisibleProperty = false;
        IsVisibleMessageBoxButtonProperty = false;
        contactTask.IsVisibleMessageBoxButton = false;
        contactTask.IsChatVisible = false;
    }

    /// <summary>
    /// async void because it is an event handler; exceptions thrown here are not seen by the event
    /// source.
    /// </summary>
    private async void ActivityConnection_RecieveMessage(object? sender, CommunicatorMessage runnerMessage)
    {
        var activityServer = CommunicatorActivityServerFactory.GetServer();
        var contactTask = _contactList.Items.First(x => x.ContactGuid == activityServer.ContactTaskGuid);
        var contactSource = _contactList.Items.FirstOrDefault(x => x.ContactGuid == activityServer.ContactSourceGuid);
        var isRunner = contactSource is RunnerContactViewModel;
        var launchId = activityServer.LaunchId;

        (contactTask as TaskContactViewModel).Contact.SetWaitingStatus();

        if (runnerMessage.TypeMessage == "MessageBox")
        {
            await _messagesManager.MakeAndSendActivityMessage("MessageBox", runnerMessage.Title, runnerMessage.Text,
                false, launchId);


            // With a positive timeout the user can press the button; without one, the default
            // reply is sent at once so the robot is not blocked.
            if (runnerMessage.Timeout > 0)
            {
                IsVisibleMessageBoxButtonProperty = true;
                contactTask.IsVisibleMessageBoxButton = true;

                await _messagesManager.MakeAndSendActivityMessageBoxTimeoutMessage(runnerMessage.Timeout, launchId);

                if (isRunner)
                {
                    await _messagesManager.MakeAndSendActivityRunnerMessage(contactTask.DisplayName, launchId);
                    activityServer.SendDefaultMessage(runnerMessage.Timeout,
                        async () =>
                        {
                            await _messagesManager.MakeAndSendActivityRunnerTimeoutMessage(contactTask.DisplayName,
                                launchId);
                        });
                }
                else
                {
                    activityServer.SendDefaultMessage(runnerMessage.Timeout, null);
                }
            }
            else
            {
                activityServer.Send(CommunicatorMessage.DefaultMessage);
            }
        }

        if (runnerMessage.TypeMessage == "InputBox")
        {
            // An input box needs the chat input visible so the user can type the answer.
            IsChatVisibleProperty = true;
            contactTask.IsChatVisible = true;
            await _messagesManager.MakeAndSendActivityMessage("InputBox", runnerMessage.Title, runnerMessage.Text,
                runnerMessage.IsSelectFile, launchId);

            if (runnerMessage.Timeout > 0)
            {
                await _messagesManager.MakeAndSendActivityInputBoxTimeoutMessage(runnerMessage.Timeout, launchId);
                if (isRunner)
                {
                    activityServer.SendDefaultMessage(runnerMessage.Timeout,
                        async () =>
                        {
                            await _messagesManager.MakeAndSendActivityRunnerTimeoutMessage(contactTask.DisplayName,
                                launchId);
                        });
                }
                else
                {
                    activityServer.SendDefaultMessage(runnerMessage.Timeout, null);
                }
            }
            else
            {
                // Without a timeout, no default reply is scheduled; the robot waits until the user
                // answers.
                await _messagesManager.MakeAndSendActivityInputBoxPostMessage(launchId);
            }

            if (isRunner)
            {
                await _messagesManager.MakeAndSendActivityRunnerMessage(contactTask.DisplayName, launchId);
            }
        }
    }

    private async Task SendMessageToCustomContact(CustomContactViewModel viewModel, string originalUserMessage)
    {
        IContact contact = viewModel.Contact;
        if (contact is not CustomContact customContact)
        {
            return;
        }

        // Marks the contact busy for the whole run; the finally block resets it on success and on
        // failure.
        viewModel.IsExecuting = true;

        IMessageReceiver chatMessageReceiver = new ChatMessageReceiver(ActiveChatViewModel,
            MessageReceiverContactType.CustomExecuting);

        IMessageReceiver historyMessageReceiver = new HistoryMessageReceiver(customContact,
            MessageReceiverContactType.CustomExecuting);

        var receivers = new List<IMessageReceiver>
        {
            chatMessageReceiver,
            historyMessageReceiver
        };

        var data =
            new CustomContactInputData
            (
                guid: viewModel.ContactGuid,
                content: originalUserMessage,
                messageType: CustomContactMessageType.App
            )
            {
                AllContent = new List<CustomContactInnerContent>()
            };
        
        try
        {
            // Receivers are added before listening starts so no output from Execute is lost; they
            // are removed in finally so later messages do not go to this chat and history.
            await _messagesManager.MessagesSender.AddNewRecievers(receivers);
            _messagesManager.StartListenCustomContact(viewModel.ContactGuid);
            await customContact.Execute(data);

            await _messagesManager.FinishListenCustomContactAsync(viewModel.ContactGuid);
        }
        catch (Exception e)
        {
            // Listening is finished before the error message is sent, and finished again in
            // finally.
            await _messagesManager.FinishListenCustomContactAsync(viewModel.ContactGuid);
            await _messagesManager.MakeAndSendCustomContactExecutingErrorMessage(
                Localization.Resources.MainWindowViewModel_CustomContactRuntimeErrorOccured, e.Message,
                customContact.Guid);
        }
        finally
        {
            // A short pause lets late output from the contact reach the receivers before they are
            // removed.
            await Task.Delay(200);
            
            await _messagesManager.FinishListenCustomContactAsync(viewModel.ContactGuid);
            
            await _messagesManager.MessagesSender.RemoveReceivers(receivers);

            viewModel.IsExecuting = false;

            // Возвращаем можливость отправлять сообщение, если надо
            if (SelectedContactViewModel is CustomContactViewModel selectedCustomVM && selectedCustomVM == viewModel)
            {
                RxApp.MainThreadScheduler.Schedule(() => { IsSendMessageButtonEnabled = true; });
            }
        }
    }
}
