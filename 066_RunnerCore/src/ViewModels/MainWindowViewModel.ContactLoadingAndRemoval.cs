using MasterApiVersions;
using DynamicData;
using ReactiveUI;
using Runner.ActivitiesCommunication;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.Settings;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Text.Json;
using System.Threading.Tasks;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;
using Runner.Core.Converters;
using Runner.Core.Localization;
using Runner.Core.Statuses;
using Runner.Core.Util;
using Runner.Logging;
using Splat;

namespace Runner.Core.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
{
#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task EditMasterTaskContactAsync(MasterTaskContactViewModel masterTaskContactViewModel)
    {
        var editedMasterTaskContact = await _naptAddMasterTaskContactPage.Step1ViewModel
            .OpenProjectFileDialogAsync(masterTaskContactViewModel.Contact);

        // A null result from the dialog leaves the contact unchanged.
        if (editedMasterTaskContact is null)
            return;

        _ = await UpdateTaskContactAsync(masterTaskContactViewModel, editedMasterTaskContact);
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task EditLocalTaskContactAsync(LocalTaskContactViewModel localTaskContactViewModel)
    {
        var editedLocalTaskContact = await _naptLocalTaskContactPage.Step1ViewModel
            .OpenProjectFileDialogAsync(localTaskContactViewModel.Contact);

        if (editedLocalTaskContact is null)
            return;

        _ = await UpdateTaskContactAsync(localTaskContactViewModel, editedLocalTaskContact);
    }
#endif

    private async Task<TaskContactViewModel> UpdateTaskContactAsync(
        TaskContactViewModel taskContactViewModel,
        TaskContactBase editedContact)
    {
        // The view model's own DisplayStyle only gets the new letters. The contact receives the
        // whole edited style object.
        taskContactViewModel.DisplayStyle.IconLetters = editedContact.DisplayStyle.IconLetters;
        taskContactViewModel.Contact.DisplayStyle = editedContact.DisplayStyle;
        taskContactViewModel.Contact.BuildPaths();
        taskContactViewModel.ContactIcon = IconHelper.GetIcon(editedContact.DisplayStyle);
        taskContactViewModel.Contact.WriteRobotStepsToHistory = editedContact.WriteRobotStepsToHistory;

        taskContactViewModel.Contact.ProjectFilename = editedContact.ProjectFilename;
        // Status is rechecked only when a settings filename exists. Otherwise the status is left
        // as it was.
        if (taskContactViewModel.Contact.Paths != null &&
            taskContactViewModel.Contact.Paths.ContactSettingsFilename != null)
        {
            bool checkResult = false;

            if (taskContactViewModel is LocalTaskContactViewModel)
            {
                checkResult = await ContactService
                    .CheckLocalTaskContactLoadingAsync(taskContactViewModel.Contact.Paths.ContactSettingsFilename);
            }
            else if (taskContactViewModel is MasterTaskContactViewModel)
            {
                checkResult = await ContactService
                    .CheckMasterTaskContactLoadingAsync(taskContactViewModel.Contact.Paths.ContactSettingsFilename);
            }

            // A settings file that loads makes the task Ready and reloads history and launches. A
            // file that fails to load marks the task Inactive.
            if (checkResult)
            {
                taskContactViewModel.Contact.SetReadyStatus();
                await LoadChatHistoryAndLaunchesAsync();
            }
            else
            {
                taskContactViewModel.Contact.SetInactiveStatus();
            }
        }

        return taskContactViewModel;
    }

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task LoadCustomContactsAsync()
    {
        await ContactService.TryCreateCustomContactsFolder();

        // Loading runs on the thread pool. The service call is awaited with .Result because the
        // Edit callback is synchronous.
        await Task.Run(() =>
        {
            _contactList.Edit(_ =>
            {
                var customContacts =
                    ContactService.LoadCustomContactsAsync(ResourceUtil.CopiedDefaultIcon).Result;

                customContacts.ForEach(x =>
                {
                    var chatViewModel = new ChatViewModel(x.Guid, LoadPartialHistoryReactiveCommand);
                    var contactViewModel = new CustomContactViewModel(x)
                    {
                        ContactIcon = x.DisplayStyle.Image
                    };

                    _chatViewModels.Add(chatViewModel);
                    // Custom contacts are bound through an object array, while the other contact
                    // kinds pass the view model and chat as two arguments.
                    _unreadMessageService.SetBind(new object[] { contactViewModel, chatViewModel });
                    _contactList.Add(contactViewModel);
                });
            });
        });
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task EditMasterTaskImpactContactAsync(MasterTaskImpactContactViewModel masterTaskImpactContactViewModel)
    {
        var editedMasterTaskImpactContact = await _naptAddMasterTaskImpactContactPage.Step1ViewModel
            .OpenProjectFileDialogAsync(masterTaskImpactContactViewModel.Contact);

        if (editedMasterTaskImpactContact is null)
            return;

        masterTaskImpactContactViewModel.DisplayStyle.IconLetters =
            editedMasterTaskImpactContact.DisplayStyle.IconLetters;
        masterTaskImpactContactViewModel.Contact.DisplayStyle = editedMasterTaskImpactContact.DisplayStyle;
        masterTaskImpactContactViewModel.Contact.BuildPaths();
        masterTaskImpactContactViewModel.ContactIcon = IconHelper.GetIcon(editedMasterTaskImpactContact.DisplayStyle);

        // The edit is saved first. UpdateMasterTaskImpactContactInformationAsync may then save it
        // again with the task name taken from the server.
        await ContactService.UpdateMasterTaskImpactContactAsync(masterTaskImpactContactViewModel.Contact);

        await LoadChatHistoryAndLaunchesAsync();
        await UpdateMasterTaskImpactContactInformationAsync(masterTaskImpactContactViewModel);
    }
#endif

    private async Task UpdateMasterTaskImpactContactInformationAsync(
        MasterTaskImpactContactViewModel masterTaskImpactContactViewModel)
    {
        // The name is refreshed only when the owning connection is listed with status Accept.
        var masterConnectionViewModel = Contacts
            .FirstOrDefault(x => x is MasterConnectionContactViewModel contact
                                 && contact.ContactGuid == masterTaskImpactContactViewModel.Contact.MasterConnectionGuid
                                 && contact.ConnectionStatus == ConnectionStatus.Accept);
        
        if (masterConnectionViewModel == null)
            return;

        var runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();

        if (runnerConnectionsService is null || runnerConnectionsService.MasterConnector is null)
            return;
        
        // Servers below the RemoteTask API version are not asked for their task list.
        if (runnerConnectionsService.MasterConnector.MasterVersion < MasterApiVersions.ApiVersions.RemoteTask)
            return;

        VALVINOR.Master.Tasks.GetTaskListResponse[]? tasks;
        try
        {
            tasks = await runnerConnectionsService.MasterConnector.MasterApi.GetTaskList();
        }
        catch
        {
            return;
        }

        // The task is matched by IdInMaster. No match keeps the old TaskNameOnMaster.
        var requiredTask = tasks.FirstOrDefault(x => x.Id == masterTaskImpactContactViewModel.Contact.IdInMaster);

        if (requiredTask == null)
            return;

        masterTaskImpactContactViewModel.Contact.TaskNameOnMaster = requiredTask.Name;
        await ContactService.UpdateMasterTaskImpactContactAsync(masterTaskImpactContactViewModel.Contact);
    }

    private async Task LoadRecentContactsAsync()
    {
        await Task.Run(() =>
        {
            _contactList.Edit(edit =>
            {
                //load contact list
                var contactsFromSettings = ContactService.LoadRecentContactsAsync().Result;

                //filter taskContacts
                var taskContacts = contactsFromSettings.Where(x => x is ITaskContact)
                    .Cast<ITaskContact>().ToList();

                //filter connectionContacts
                var connectionContacts = contactsFromSettings.Where(x => x is IConnectionContact)
                    .Cast<IConnectionContact>().ToList();

                var impactContacts = contactsFromSettings.Where(x => x is IImpactContact)
                    .Cast<IImpactContact>().ToList();

                // Connections are inserted first, then tasks, then impacts. Each insert index
                // comes from GetContactInsertIndex, which sees the entries already inserted in
                // this same edit.
                foreach (var contact in connectionContacts)
                {
                    if (contact is MasterConnectionContact masterConnectionContact)
                    {
                        var connectionContactViewModel = new MasterConnectionContactViewModel(masterConnectionContact);

                        connectionContactViewModel.SetCommands(RemoveContactReactiveCommand,
                            EditContactReactiveCommand, ClearChatHistoryReactiveCommand, OpenHistoryFolderReactiveCommand);

                        var contactIndex = GetContactInsertIndex(connectionContactViewModel);

                        var chatViewModel = new ChatViewModel(contact.Guid, LoadPartialHistoryReactiveCommand);

                        // The chat view model is inserted at the same index as its contact, so the
                        // chat list follows the contact list's order.
                        _chatViewModels.Insert(contactIndex, chatViewModel);

                        _unreadMessageService.SetBind(connectionContactViewModel, chatViewModel);
                        edit.Insert(contactIndex, connectionContactViewModel);
                    }
                }

                foreach (var contact in taskContacts)
                {
                    // A NotStarted task keeps its saved status. Any other task takes the status of
                    // its last launch from the launches folder.
                    if (contact.Status != TaskStatus.NotStarted)
                    {
                        //get previous launch status
                        switch (RobotLaunchService.GetLastContactStatusAsync(
                                    ((TaskContactPaths)contact.Paths).LaunchesFolder).Result)
                        {
                            case TaskStatus.Ready:
                                contact.SetReadyStatus();
                                break;
                            case TaskStatus.Canceled:
                                contact.SetCanceledStatus();
                                break;
                            case TaskStatus.Complete:
                                contact.SetCompleteStatus();
                                break;
                            case TaskStatus.Failed:
                                contact.SetFailedStatus();
                                break;
                            // Any last-launch status not listed above, such as a launch still
                            // running or an unknown value, is restored as Failed.
                            default:
                                contact.SetFailedStatus();
                                break;
                        }
                    }

                    TaskContactViewModel? taskContactViewModel;

                    if (contact is LocalTaskContact localTaskContact)
                    {
                        taskContactViewModel = new LocalTaskContactViewModel(localTaskContact);
                    }
                    else
                    {
                        // Every task contact that is not a LocalTaskContact is cast to
                        // MasterTaskContact. Another ITaskContact type would throw here.
                        taskContactViewModel = new MasterTaskContactViewModel((MasterTaskContact)contact);
                    }

                    taskContactViewModel.ContactIcon = IconHelper.GetIcon(contact.DisplayStyle);
                    taskContactViewModel.SetCommands(RemoveContactReactiveCommand, EditContactReactiveCommand,
                        ClearChatHistoryReactiveCommand, OpenHistoryFolderReactiveCommand,
                        MoveContactWithPriorityReactiveCommand);
                    var contactIndex = GetContactInsertIndex(taskContactViewModel);

                    var chatViewModel = new ChatViewModel(contact.Guid, LoadPartialHistoryReactiveCommand);

                    _chatViewModels.Insert(contactIndex, chatViewModel);

                    _unreadMessageService.SetBind(taskContactViewModel, chatViewModel);
                    edit.Insert(contactIndex, taskContactViewModel);
                }

                foreach (var contact in impactContacts)
                {
                    if (contact is MasterTaskImpactContact masterTaskImpactContact)
                    {
                        var masterTaskImpactContactViewModel =
                            new MasterTaskImpactContactViewModel(masterTaskImpactContact);

                        masterTaskImpactContactViewModel.SetCommands(RemoveContactReactiveCommand,
                            EditContactReactiveCommand, ClearChatHistoryReactiveCommand,
                            OpenHistoryFolderReactiveCommand);

                        var contactIndex = GetContactInsertIndex(masterTaskImpactContactViewModel);

                        var chatViewModel = new ChatViewModel(contact.Guid, LoadPartialHistoryReactiveCommand);

                        _chatViewModels.Insert(contactIndex, chatViewModel);

                        _unreadMessageService.SetBind(masterTaskImpactContactViewModel, chatViewModel);
                        edit.Insert(contactIndex, masterTaskImpactContactViewModel);

                        // Impact contacts also register a chat receiver and a history receiver, so
                        // incoming messages reach both the open chat and the saved history.
                        IMessageReceiver chatMessageReceiver = new ChatMessageReceiver(
                            chatViewModel,
                            MessageReceiverContactType.TaskImpact);

                        IMessageReceiver historyMessageReceiver = new HistoryMessageReceiver(
                            masterTaskImpactContact,
                            MessageReceiverContactType.TaskImpact);

                        var receivers = new List<IMessageReceiver>() { chatMessageReceiver, historyMessageReceiver };
                        // Edit takes a synchronous callback, so the registration is waited on
                        // here, on the Task.Run thread.
                        _messagesManager.MessagesSender.AddNewRecievers(receivers).Wait();
                    }
                }
            });
        });
    }

    #region move

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task MoveContactWithPriorityAsync(ContactViewModel contactViewModel)
    {
        await new Func<Task>(async () =>
        {
            var currentMoveContactIndex = _contactListOutput.IndexOf(contactViewModel);
            var indexForMoveContact =
                GetContactIndexByPriority(contactViewModel, CalculateSortPriority(contactViewModel));

            if (indexForMoveContact < 0)
                return;

            // When the entry just above the target slot has an empty ContactGuid, the target steps
            // back onto that entry. Otherwise it steps one place further down, but only if that
            // stays inside the list.
            if (indexForMoveContact - 1 >= 0 &&
                _contactListOutput[indexForMoveContact - 1].ContactGuid.Equals(Guid.Empty))
            {
                indexForMoveContact--;
            }
            else if (indexForMoveContact + 1 < _contactListOutput.Count)
            {
                indexForMoveContact++;
            }

            var moveContactsCount = _contactListOutput.Count;
            // This caps the loop at the starting distance between the current and target index.
            // For example, moving from index 2 to index 7 allows 5 single steps. When the budget
            // runs out before the target is reached, ProcessMoveWithOpenChatChecking is called
            // once and the loop ends.
            var safeFailCount = Math.Abs(indexForMoveContact - currentMoveContactIndex);

            while (currentMoveContactIndex != indexForMoveContact)
            {
                if (safeFailCount <= 0)
                {
                    _ = await ProcessMoveWithOpenChatChecking(contactViewModel);
                    break;
                }

                safeFailCount--;

                // moveContactsCount is read once before the loop. An index that has left
                // 0..count-1 stops the stepping and falls back to ProcessMoveWithOpenChatChecking.
                if (currentMoveContactIndex < 0
                    || currentMoveContactIndex >= moveContactsCount)
                {
                    _ = await ProcessMoveWithOpenChatChecking(contactViewModel);

                    break;
                }

                // Each pass moves the contact one step. A lower index than the target moves it
                // down, and a higher index moves it up. The helper's return value becomes the new
                // current index.
                if (currentMoveContactIndex < indexForMoveContact)
                {
                    currentMoveContactIndex = await ProcessDownPriorityMove(contactViewModel, currentMoveContactIndex,
                        moveContactsCount);
                }
                else
                {
                    currentMoveContactIndex = await ProcessUpPriorityMove(contactViewModel, currentMoveContactIndex);
                }
            }
        })();
    }
#endif

    private SortPriority CalculateSortPriority(ContactViewModel contactViewModel)
    {
        return contactViewModel is RunnerContactViewModel runnerContactViewModel
            ? runnerContactViewModel.SortPriority
            : SortPriorityConverter.GetSortPriority(contactViewModel);
    }

    #endregion

    private async Task<bool> RemoveContactAsync(string contactDisplayName)
    {
        // The return value is false only after a successful removal. It is true when the name is
        // empty, no contact matches, the dialog is declined, or removal throws.
        if (string.IsNullOrEmpty(contactDisplayName))
            return true;

        // Contacts are matched by display name, and the first match wins.
        var contactToRemove = _contactList.Items.FirstOrDefault(x => x.DisplayName.Equals(contactDisplayName));
        if (contactToRemove == null)
            return true;

        var result = await CallContactRemovalDialog(contactToRemove);

        // Connection is the dialog's extra option. It removes the connection together with the
        // impact contacts that belong to it.
        if (result.Equals(DialogResult.Yes) || result.Equals(DialogResult.Connection))
        {
            try
            {
                switch (contactToRemove)
                {
                    case TaskContactViewModel taskContact:
                        await RemoveTaskContactAsync(taskContact);
                        break;
                    case ConnectionContactViewModel connectionContact:
                        await RemoveConnectionContactAsync(connectionContact, result);
                        break;
                    case ImpactContactViewModel impactContact:
                        await RemoveImpactContactAsync(impactContact);
                        break;
                    case CustomContactViewModel customContact:
                        await RemoveCustomContactAsync(customContact);
                        break;
                }

                return false;
            }
            catch (Exception ex)
            {
                await _messagesManager.MakeAndSendErrorMessage(
                    string.Format(Resources.MainWindow_DeleteContact_ErrorMessage, ex.Message),
                    MessageReceiverContactType.Current, true);

                return true;
            }
        }

        return true;
    }

    private async Task<ContactViewModel> GetContactFromHistory()
    {
        ContactViewModel? nextContact;

        var settings = await Settings.ReadSettingsAsync();

        if (settings.RemoveSelectOrderHistory)
        {
            // Guids are popped until one still matches a listed contact. Stale entries from
            // removed contacts are thrown away. An empty history falls back to RunnerContact.
            do
            {
                if (!HistoryContacts.TryPop(out Guid guidContact))
                {
                    return RunnerContact;
                }

                nextContact = _contactListOutput.FirstOrDefault(x => x.ContactGuid == guidContact);
            } while (nextContact == null);

            return nextContact;
        }

        // Without the order history, the contact that was above the last removed one is selected,
        // or RunnerContact if it is gone.
        nextContact = _contactListOutput.FirstOrDefault(x => x.ContactGuid == _upContactGuid);

        return nextContact == null ? RunnerContact : nextContact;
    }

    private async Task RemoveConnectionContactAsync(ConnectionContactViewModel connectionContact,
                                                    DialogResult dialogResult)
    {
        //dialogResult == Connection => remove with childs
        if (dialogResult.Equals(DialogResult.Connection))
        {
            // Child impact contacts are found by matching MasterConnectionGuid to the connection's
            // guid. Each child is removed from storage, the contact list and the chat list before
            // the connection itself.
            var impactContacts = await ContactService.LoadRecentMasterTaskImpactContactsAsync(
                Contacts.Select(x => x.Contact).ToList());

            var connectionImpactContacts = impactContacts
                .Where(x => x.MasterConnectionGuid.Equals(connectionContact.ContactGuid));

            foreach (var nextFilteredChild in connectionImpactContacts)
            {
                await ContactService.RemoveContactAsync(nextFilteredChild);

                var impactViewModel =
                    _contactList.Items.FirstOrDefault(x => x.Contact.Guid.Equals(nextFilteredChild.Guid));
                if (impactViewModel != null)
                    _contactList.Remove(impactViewModel);

                var impactChatViewModel = _chatViewModels.FirstOrDefault(x => x.ContactGuid.Equals(nextFilteredChild.Guid));
                if (impactChatViewModel != null)
                    _chatViewModels.Remove(impactChatViewModel);

                RunnerLogger.Info(string.Format(Resources.MainWindowViewModel_RemoveConnectionContactAsync_Message,
                    nextFilteredChild.DisplayStyle.DisplayName));
            }
        }


        await RemoveAnyContactAsync(connectionContact);
    }

    private async Task RemoveTaskContactAsync(TaskContactViewModel taskContact)
    {
        await RemoveAnyContactAsync(taskContact);
    }

    private async Task RemoveImpactContactAsync(ImpactContactViewModel impactContact)
    {
        await RemoveAnyContactAsync(impactContact);
    }

    private async Task RemoveCustomContactAsync(CustomContactViewModel customContact)
    {
        // The custom contact is unsubscribed from message events before it is removed.
        _messagesManager.UnsubscribeFromCustomContactEvents((CustomContact)customContact.Contact);
        await RemoveAnyContactAsync(customContact);
    }

    private async Task RemoveAnyContactAsync(ContactViewModel contactToRemove)
    {
        var index = _contactListOutput.IndexOf(contactToRemove);
        // This remembers the contact just above the removed one, so it can be selected next when
        // the order history is not used. If the removed contact was first, _upContactGuid keeps
        // its previous value.
        index -= 1;
        if (index >= 0)
        {
            _upContactGuid = _contactListOutput[index].ContactGuid;
        }

        // First throws when the contact has no chat. The exception reaches the catch in
        // RemoveContactAsync.
        var chatToRemove = _chatViewModels.First(x => x.ContactGuid.Equals(contactToRemove.ContactGuid));

        // History is cleared and storage removed before the view models are taken out of the
        // lists.
        await _messagesManager.ClearHistoryAsync(chatToRemove,contactToRemove.Contact);
        await ContactService.RemoveContactAsync(contactToRemove.Contact);

        _contactList.Remove(contactToRemove);
        _chatViewModels.Remove(chatToRemove);

        RunnerLogger.Info(string.Format(Resources.MainWindowViewModel_RemoveAnyContactAsync_Message, contactToRemove));

        // A new selection is chosen only while contacts remain.
        if (_contactList.Count > 0)
            SelectedContactViewModel = await GetContactFromHistory();
    }

    private async Task<DialogResult> CallContactRemovalDialog(ContactViewModel contact)
    {
        // Connection contacts get the dialog with the extra option. For other kinds, the message
        // stays empty unless the contact is a task or an impact.
        if (contact is ConnectionContactViewModel)
            return await RemoveViewModelContactDialogAsync(
                Resources.MainWindowViewModel_RemoveConnection_Message,
                contact.DisplayName, contact.ContactIcon, Resources.MainWindowViewModel_RemoveMasterConnectionContact_OptionHeader);

        string message = string.Empty;

        if (contact is TaskContactViewModel)
            message = Resources.MainWindowViewModel_RemoveTask_Message;

        if (contact is ImpactContactViewModel)
            message = Resources.MainWindowViewModel_RemoveImpact_Message;

        return await RemoveViewModelContactDialogAsync(message, contact.DisplayName, contact.ContactIcon);
    }

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task<DialogResult> CallContactRemovalDialogMessageBox(string message, string contactDisplayName, byte[] image)
    {
        var removeContactDialogViewModel =
            new RemoveContactDialogViewModel(message, contactDisplayName, _contactImageService.GetImageSource(image));

        var removeContactDialog = new RemoveContactDialog(removeContactDialogViewModel);

        var dialogResult = await removeContactDialog.ShowDialog<DialogResult>(MainWindow);

        return dialogResult;
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task<DialogResult> CallContactRemovalDialogMessageBoxWithOption(string message,
                                                                                  string contactDisplayName,
                                                                                  byte[] image,
                                                                                  string optionHeader)
    {
        var removeConnectionDialogViewModel =
            new RemoveConnectionContactDialogViewModel(message, contactDisplayName, _contactImageService.GetImageSource(image), optionHeader);

        var removeContactDialog = new RemoveConnectionContactDialog(removeConnectionDialogViewModel);

        var dialogResult = await removeContactDialog.ShowDialog<DialogResult>(MainWindow);

        return dialogResult;
    }
#endif

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task ClearChatHistoryAsync(string contactDisplayName)
    {
        if (string.IsNullOrEmpty(contactDisplayName))
            return;

        var contactToRemove = _contactList.Items.FirstOrDefault(x => x.DisplayName.Equals(contactDisplayName));
        if (contactToRemove == null)
            return;
        // A contact without a chat passes null on to ClearHistoryAsync.
        var chatToClear = _chatViewModels.FirstOrDefault(x => x.ContactGuid.Equals(contactToRemove.ContactGuid));

        await _messagesManager.ClearHistoryAsync(chatToClear, contactToRemove.Contact);
    }
#endif

    private Task OpenHistoryFolder()
    {
        // This opens the history of the selected contact, whatever contact the command came from.
        ContactHelper.OpenFolder(SelectedContactViewModel.Contact.Paths.HistoryFolder);

        return Task.CompletedTask;
    }

    private async Task LoadLaunchesAsync()
    {
        // Launches are loaded only for task contacts. For any other selection, nothing happens.
        if (SelectedContactViewModel is TaskContactViewModel taskContactViewModel)
        {
            var taskContact = taskContactViewModel.Contact;
            taskContact.Launches =
                await RobotLaunchService.LoadRobotLaunchesAsync(((TaskContactPaths)taskContact.Paths).LaunchesFolder);
        }
    }

#if RUNNER_FOREIGN_WINDOW_DESIGN // foreign window/page design; the Interaction-based line (Dialogs, ContactEditingAndCommandExecution, MasterTasksSettingsAndContactMove pieces) is built
    private async Task ExecuteChatActionCommand(IChatCommandArgs chatCommandArgs)
    {
        switch(chatCommandArgs.ChatAction)
        {
            case ChatActions.TypeMessage:
                if (chatCommandArgs is TypeMessageArgs typeMessageArgs)
                {
                    // The Typed state sends the message, and any other state stops typing. Both
                    // use the Hidden message state.
                    if(typeMessageArgs.TypingState == TypingState.Typed)
                       _ = await _messagesManager.TypeMessageAsync(typeMessageArgs.TypedMessage, typeMessageArgs.Sender, MessageState.Hidden);
                    else
                        _ = await _messagesManager.StopTypingMessageAsync(typeMessageArgs.Sender, MessageState.Hidden);
                }
                break;
        }
    }
#endif
}
