/*
 * Loads each stored custom contact, validates it and wires it into the main window's contact and
 * chat lists. For each contact, LoadCustomContacts supplies environment data and matching init
 * data, then runs Init and BuildPaths. It then throws if the contact's name or Guid is already in
 * the contact list, or if its text fields break the length and pattern rules in ContactHelper. An
 * accepted contact gets a CustomContactViewModel and a ChatViewModel, message and connection-state
 * subscriptions, and any hello messages it defines. A failure on one contact is reported and
 * logged, and loading moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Custom;
using Runner.Core.Localization;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Logging;

namespace Runner.Core.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
    {
        #region Private Methods

        /// <summary>
        /// New view models go into edit, while the duplicate checks read _contactList.Items. Both
        /// loads are waited on synchronously through Result before the loop starts.
        /// </summary>
        private void LoadCustomContacts(IExtendedList<ContactViewModel> edit)
        {
            var allCustomContacts = ContactService.LoadAllCustomContactsAsync().Result;
            var customContactDatas = ContactService.GetCustomContactsDataAsync().Result;
            foreach (var nextCustomContact in allCustomContacts)
            {
                try
                {
                    nextCustomContact.FillEnvironmentData(this, _environmentData);
                    // A fresh init data object is used when no stored entry has the contact's
                    // StoredUniqueObjectName. When several entries match, the first one is used.
                    var nextCustomContactData = new CustomContactInitData();
                    var matchingInitData = customContactDatas.Where(x => x.StoredUniqueObjectName.Equals(nextCustomContact.StoredUniqueObjectName))?.ToList();
                    if (matchingInitData != null && matchingInitData.Count > 0)
                    {
                        nextCustomContactData = matchingInitData[0];
                    }

                    nextCustomContact.SetInitData(nextCustomContactData);
                    nextCustomContact.Init();
                    nextCustomContact.BuildPaths();

                    // These checks run after Init and BuildPaths but before anything is inserted,
                    // so a contact that fails is never added to either list. An empty or
                    // whitespace description, representation or icon letters skips its checks. An
                    // empty display name passes the length check and is caught by the emptiness
                    // check below.
                    if (_contactList.Items.Count(x => x.DisplayName.Equals(nextCustomContact.DisplayStyle.DisplayName)) > 0) throw new Exception($"{Resources.MainWindowViewModel_ContactNameIsAlreadyInUse}{nextCustomContact.DisplayStyle.DisplayName}");
                    if (_contactList.Items.Count(x => x.ContactGuid.Equals(nextCustomContact.Guid)) > 0) throw new Exception(string.Format(Resources.MainWindowViewModel_SameContactGuid, nextCustomContact.Guid));
                    if (nextCustomContact.DisplayStyle.DisplayName.Length > ContactHelper.MaxContactDisplayNameLength) throw new Exception($"{string.Format(Resources.MainWindowViewModel_TooLongName, ContactHelper.MaxContactDisplayNameLength)}{nextCustomContact.DisplayStyle.DisplayName}");
                    if (nextCustomContact.Description is not null && !string.IsNullOrWhiteSpace(nextCustomContact.Description) && nextCustomContact.Description.Length > ContactHelper.MaxContactDescriptionLength) throw new Exception(string.Format(Resources.MainWindowViewModel_TooLongDescription, ContactHelper.MaxContactDescriptionLength));
                    if (nextCustomContact.SelectedContactRepresentation is not null && !string.IsNullOrWhiteSpace(nextCustomContact.SelectedContactRepresentation) && nextCustomContact.SelectedContactRepresentation.Length > ContactHelper.MaxRepresentationLength) throw new Exception(string.Format(Resources.MainWindowViewModel_TooLongRepresentation, ContactHelper.MaxRepresentationLength));
                    if (!string.IsNullOrEmpty(nextCustomContact.DisplayStyle.IconLetters) && nextCustomContact.DisplayStyle.IconLetters.Length > ContactHelper.MaxIconCharactersLength) throw new Exception(string.Format(Resources.MainWindowViewModel_TooLongIconSymbols, ContactHelper.MaxIconCharactersLength));
                    if (string.IsNullOrEmpty(nextCustomContact.DisplayStyle.DisplayName)) throw new Exception(Resources.MainWindowViewModel_EmptyContactDisplayNameError);
                    if (!ContactHelper.ContactDisplayNameRegex.IsMatch(nextCustomContact.DisplayStyle.DisplayName)) throw new Exception(Resources.MainWindowViewModel_BadContactDisplayName);
                    if (!String.IsNullOrWhiteSpace(nextCustomContact.DisplayStyle.IconLetters) && !ContactHelper.ContactCharactersRegex.IsMatch(nextCustomContact.DisplayStyle.IconLetters)) throw new Exception(Resources.MainWindowViewModel_BadIconCharacters);

                    var customContactViewModel = new CustomContactViewModel(nextCustomContact, ClearChatHistoryReactiveCommand, MoveContactWithPriorityReactiveCommand, OpenHistoryFolderReactiveCommand);

                    _messagesManager.SubscribeToCustomContactEvents(nextCustomContact);

                    // Keeps the contact's environment data up to date whenever the master
                    // connection state changes, not only at load.
                    CommandExecutionService.MasterConnectionStateChanged += nextCustomContact.FillEnvironmentData;
                    var chatViewModel = new ChatViewModel(nextCustomContact.Guid, LoadPartialHistoryReactiveCommand);
                    // The chat and the contact view model are inserted at the same index, so each
                    // contact and its chat stay at matching positions.
                    var index = GetContactInsertIndex(customContactViewModel);

                    _chatViewModels.Insert(index, chatViewModel);
                    _unreadMessageService.SetBind(customContactViewModel, chatViewModel);
                    edit.Insert(index, customContactViewModel);

                    if (nextCustomContact.HelloMessages is not null)
                    {
                        // A temporary receiver of type JustAdded is registered so the hello
                        // messages reach this chat. It is removed once every send task has
                        // finished.
                        IMessageReceiver receiver = new ChatMessageReceiver(chatViewModel, MessageReceiverContactType.JustAdded);
                        var receivers = new List<IMessageReceiver> { receiver };
                        _messagesManager.MessagesSender.AddNewRecievers(receivers);
                        var helloSendTasks = new List<Task>();
                        foreach (var nextHelloMessage in nextCustomContact.HelloMessages)
                        {
                            Task.Delay(200);
                            // An empty From is passed as null.
                            var from = string.IsNullOrEmpty(nextCustomContact.From) ? null : nextCustomContact.From;
                            helloSendTasks.Add(_messagesManager.MakeAndSendCustomContactHelloMessageAsync(nextHelloMessage, chatViewModel.ContactGuid, from));
                        }
                        Task.WhenAll(helloSendTasks).ContinueWith(_ => _messagesManager.MessagesSender.RemoveReceivers(receivers)).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    // The error text names the contact's ClassName and is sent as an error message
                    // together with the exception text, then logged.
                    var defaultEx = string.Format(Resources.MainWindowViewModel_ErrorLoadingCustomContactFromType, nextCustomContact.ClassName);
                    _messagesManager.MakeAndSendCustomContactCreatingErrorMessageAsync(defaultEx, e.Message).ConfigureAwait(false);
                    RunnerLogger.Error(defaultEx);
                    // Skips only the failing contact; the loop goes on with the next one.
                    continue;
                }
            }
        }
        #endregion
    }
}
