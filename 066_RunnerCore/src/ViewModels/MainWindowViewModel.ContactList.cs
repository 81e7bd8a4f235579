using System.Collections.Specialized;
using System.Reactive.Concurrency;
using DynamicData;
using ReactiveUI;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;
using Runner.Core.Localization;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Logging;
using Splat;

namespace Runner.Core.ViewModels;

/// <summary>
/// The contact list: loading all contacts, adding a contact with its chat at its sorted place, the
/// edit and search commands, the switch of the current contact, the impact contacts a Master lists,
/// the licence check and the recall of sent messages in the input.
/// </summary>
public partial class MainWindowViewModel
{
    public IUnreadMessageService UnreadMessageService => _unreadMessageService;

    private int _sentMessageIndex = -1;

    /// <summary>
    /// Up in the input: the previous text the user sent in the active chat (newest first).
    /// </summary>
    public void GetUpperMessage() => StepSentMessage(1);

    /// <summary>
    /// Down in the input: the next newer sent text; past the newest the input empties.
    /// </summary>
    public void GetDownerMessage() => StepSentMessage(-1);

    private void StepSentMessage(int step)
    {
        var sent = ActiveChatViewModel?.Messages.Where(x => x.SenderType == MessageSenderType.User)
            .Select(x => x.Message.FirstTextContent?.TextMessage).Where(x => !string.IsNullOrEmpty(x)).Reverse().ToList();
        if (sent == null || sent.Count == 0)
            return;
        _sentMessageIndex = Math.Clamp(_sentMessageIndex + step, -1, sent.Count - 1);
        ChatMessage = _sentMessageIndex < 0 ? string.Empty : sent[_sentMessageIndex];
    }

    /// <summary>
    /// The Runner contact first, then the stored contacts (connections, tasks, impacts), then the
    /// custom contacts; the Runner contact is selected.
    /// </summary>
    private async Task LoadAllContactsAsync()
    {
        var runner = await ContactService.GetRunnerContact();
        var runnerViewModel = new RunnerContactViewModel(runner) { ContactIcon = IconHelper.GetIcon(runner.DisplayStyle) };
        var runnerChat = new ChatViewModel(runner.Guid, LoadPartialHistoryReactiveCommand);
        _chatViewModels.Insert(0, runnerChat);
        _unreadMessageService.SetBind(runnerViewModel, runnerChat);
        _contactList.Insert(0, runnerViewModel);

        await LoadRecentContactsAsync();

        await ContactService.TryCreateCustomContactsFolder();
        _contactList.Edit(LoadCustomContacts);

        SelectedContactViewModel ??= runnerViewModel;
    }

    /// <summary>
    /// Where a contact goes in the list: after the Runner contact, before the first contact of a
    /// lower sort priority.
    /// </summary>
    private int GetContactInsertIndex(ContactViewModel contactViewModel)
    {
        var priority = CalculateSortPriority(contactViewModel);
        var items = _contactList.Items.ToList();
        for (var i = 0; i < items.Count; i++)
        {
            if (items[i] is RunnerContactViewModel)
                continue;
            if (CalculateSortPriority(items[i]) < priority)
                return i;
        }
        return items.Count;
    }

    private void AddContactWithChat(ContactViewModel contactViewModel)
    {
        var chatViewModel = new ChatViewModel(contactViewModel.ContactGuid, LoadPartialHistoryReactiveCommand);
        var index = GetContactInsertIndex(contactViewModel);
        _chatViewModels.Insert(index, chatViewModel);
        _unreadMessageService.SetBind(contactViewModel, chatViewModel);
        _contactList.Insert(index, contactViewModel);
    }

    /// <summary>
    /// A message arriving in a chat that is not the active one raises its contact's unread count
    /// (the chat view counts and clears it for the active chat).
    /// </summary>
    private void CountUnreadInBackground(ChatViewModel chat) =>
        chat.Messages.CollectionChanged += (_, e) =>
        {
            if (e.Action == NotifyCollectionChangedAction.Add && chat != ActiveChatViewModel)
                _unreadMessageService.SetUnreadCount(chat, chat.Messages.Count(x => x.Message.UnreadData.GetUnread(chat.ContactGuid) && x.SenderType != MessageSenderType.User));
        };

    private async Task<bool> VerifyContactsLimit() => ContactService.CheckContactsLimit(_contactList.Count);

    /// <summary>
    /// A project picked in the file dialog becomes a local task contact, which is then selected.
    /// </summary>
    private async Task AddNewLocalTaskContactAsync(string projectPath)
    {
        if (!await VerifyContactsLimit())
        {
            await _messagesManager.MakeAndSendErrorMessage(Resources.MainWindowViewModel_ContactsLimitHasAlreadyBeenReached);
            return;
        }

        try
        {
            var contact = await ContactService.AddNewLocalTaskContactAsync(projectPath, _contactList.Items.Select(x => x.Contact).ToList());
            // The project's script parameters go to the contact's parameters.json, where the
            // parameters window and each run read them.
            if (_parameterService != null)
                await _parameterService.SaveParametersAsync(contact.Paths.ContactPath, await _parameterService.ReadParametrsFromProjectAsync(projectPath));
            var viewModel = new LocalTaskContactViewModel(contact) { ContactIcon = IconHelper.GetIcon(contact.DisplayStyle) };
            viewModel.SetCommands(RemoveContactReactiveCommand, EditContactReactiveCommand, ClearChatHistoryReactiveCommand,
                OpenHistoryFolderReactiveCommand, MoveContactWithPriorityReactiveCommand);
            AddContactWithChat(viewModel);
            SelectedContactViewModel = viewModel;
        }
        catch (Exception e)
        {
            RunnerLogger.Error(e.Message);
            await _messagesManager.MakeAndSendErrorMessage(string.Format(Resources.MainWindowViewModel_ErrorAddingContact, e.Message));
        }
    }

    private async Task AddNewMasterConnectionContactAsync(MasterConnectionContact masterConnectionContact)
    {
        if (!await VerifyContactsLimit())
        {
            await _messagesManager.MakeAndSendErrorMessage(Resources.MainWindowViewModel_ContactsLimitHasAlreadyBeenReached);
            return;
        }

        try
        {
            var contact = await ContactService.AddNewMasterConnectionContactAsync(masterConnectionContact, _contactList.Items.Select(x => x.Contact).ToList());
            var viewModel = new MasterConnectionContactViewModel(contact) { ContactIcon = IconHelper.GetIcon(contact.DisplayStyle) };
            viewModel.SetCommands(RemoveContactReactiveCommand, EditContactReactiveCommand, ClearChatHistoryReactiveCommand, OpenHistoryFolderReactiveCommand);
            AddContactWithChat(viewModel);
            SelectedContactViewModel = viewModel;
        }
        catch (Exception e)
        {
            RunnerLogger.Error(e.Message);
            await _messagesManager.MakeAndSendErrorMessage(string.Format(Resources.MainWindowViewModel_AddNewMasterConnectionContactAsync_ErrorMessage, e.Message));
        }
    }

    /// <summary>
    /// The edit command of a contact opens the edit dialog of its kind.
    /// </summary>
    private async Task EditContactAsync(ContactViewModel contactViewModel)
    {
        switch (contactViewModel)
        {
            case LocalTaskContactViewModel localTask:
                await ConfigureTaskAsync(localTask);
                break;
            case MasterTaskContactViewModel masterTask:
                await EditMasterTaskContact(masterTask);
                break;
            case MasterTaskImpactContactViewModel impact:
                await EditMasterTaskImpactContact(impact);
                break;
            case MasterConnectionContactViewModel connection:
                await EditConnectionsContacts(connection);
                break;
        }
    }

    /// <summary>
    /// Contacts whose name holds the search text stay visible (case ignored); an empty text shows all.
    /// </summary>
    private void FilterContactsList(string searchText)
    {
        foreach (var contact in _contactList.Items)
        {
            contact.IsVisible = string.IsNullOrWhiteSpace(searchText)
                                || (contact.DisplayName ?? string.Empty).Contains(searchText.Trim(), StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// The active chat changed: messages for "Current" go to it and to the selected contact's
    /// history, and the commands panel and input follow the selected contact.
    /// </summary>
    private void ChangeCurrentContact()
    {
        var contact = SelectedContactViewModel;
        if (contact == null || ActiveChatViewModel == null)
            return;

        _messagesManager.SetNewReceiversForOneType(ActiveChatViewModel, contact.Contact, MessageReceiverContactType.Current);
        if (HistoryContacts.Count == 0 || HistoryContacts.Peek() != contact.ContactGuid)
            HistoryContacts.Push(contact.ContactGuid);

        BuildCommandsArgs(contact);
        AreVisibleTaskCommands = contact is TaskContactViewModel;
        AreVisibleConnectionCommands = contact is ConnectionContactViewModel;
        AreVisibleTaskImpactCommands = contact is ImpactContactViewModel;
        IsVisibleMessageBoxButtonProperty = contact.IsVisibleMessageBoxButton;
        IsChatVisibleProperty = contact.IsChatVisible;
        IsSendMessageButtonEnabled = contact is not CustomContactViewModel { IsExecuting: true };
        _ = HideCommandsIconVisibilityIfNotNeeded();
    }

    /// <summary>
    /// The next older part of the active chat's history.
    /// </summary>
    private async Task UploadPartialHistoryAsync()
    {
        if (SelectedContactViewModel != null && ActiveChatViewModel != null)
            await _messagesManager.UploadPartialChatHistoryAsync(SelectedContactViewModel.Contact, ActiveChatViewModel);
    }

    /// <summary>
    /// The tasks a Master listed become (or refresh) impact contacts.
    /// </summary>
    private async Task UpdateMasterTaskImpactContactsAsync(List<MasterTaskImpactInfo> infos)
    {
        foreach (var info in infos)
        {
            try
            {
                var existing = _contactList.Items.OfType<MasterTaskImpactContactViewModel>()
                    .FirstOrDefault(x => IsSameMasterTaskImpactInfo(info, x.Contact));
                var contact = await ContactService.AddNewMasterTaskImpactContactAsync(info, _contactList.Items.Where(x => x != existing).Select(x => x.Contact).ToList());
                if (existing != null)
                {
                    existing.DisplayName = contact.DisplayStyle.DisplayName;
                    continue;
                }

                var viewModel = new MasterTaskImpactContactViewModel(contact) { ContactIcon = IconHelper.GetIcon(contact.DisplayStyle) };
                viewModel.SetCommands(RemoveContactReactiveCommand, EditContactReactiveCommand, ClearChatHistoryReactiveCommand, OpenHistoryFolderReactiveCommand);
                AddContactWithChat(viewModel);
            }
            catch (Exception e)
            {
                RunnerLogger.Error(e.Message);
                await _messagesManager.MakeAndSendErrorMessage(string.Format(Resources.MainWindowViewModel_AddMasterTaskImpactContactsAsync_ErrorMessage, e.Message));
            }
        }

        await _masterManager.UpdateMasterTaskImpactContacts();
    }

    private Task HideMasterTaskImpactContactsAsync() => RemoveForeignMasterTaskImpactContactsFromListAsync();

    /// <summary>
    /// Takes an impact contact and its chat out of the lists; its stored settings stay.
    /// </summary>
    private async Task RemoveMasterTaskImpactContactsFromListAsync(MasterTaskImpactContact impactContact)
    {
        var viewModel = _contactList.Items.FirstOrDefault(x => x.ContactGuid == impactContact.Guid);
        if (viewModel == null)
            return;
        var chat = _chatViewModels.FirstOrDefault(x => x.ContactGuid == impactContact.Guid);
        if (SelectedContactViewModel == viewModel)
            SelectedContactViewModel = RunnerContact;
        _contactList.Remove(viewModel);
        if (chat != null)
            _chatViewModels.Remove(chat);
        _unreadMessageService.Remove(viewModel);
    }

    /// <summary>
    /// The licence is there when the robot has a local one or a Master lends one.
    /// </summary>
    private bool CheckLicense()
    {
        var licenseService = Locator.Current.GetService<ILicenseService>();
        return licenseService != null ? licenseService.HaveLocalLicense || licenseService.MasterConnected : Robot?.HaveLocalLicense == true;
    }
}
