/*
 * Keeps master task contacts in step with the master projects dialog, applies edited settings,
 * opens and closes the commands panel, and moves a contact to its place by sort priority. Dialogs
 * go through ReactiveUI interactions, whose handlers hand the user's result back to these async
 * methods. The contact list and the chat list stay aligned by index, so each master task contact
 * added here goes into both lists at the same position. After a move, the selection is found again
 * by Guid and the view is given its new index.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Runner.Core.Statuses;
using Runner.Core.Services;
using Splat;
using DynamicData;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.MessageBox;
using Runner.Core.Contacts;
using Robot.Core;
using System.Reactive.Disposables;
using Runner.Core.Localization;
using Runner.Core.Util;
using Microsoft.CodeAnalysis;
using Runner.Core.Contacts.Visual;
using Runner.Core.Converters;
using Runner.Core.Models.Settings;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Core.Models;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Paths;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using ObsaNex.Nuget;
using Runner.ActivitiesCommunication;
using ObsaNex.MasterConnection;
using Task = System.Threading.Tasks.Task;
using ObsaNex.MasterConnection.QueueHost;
using File = System.IO.File;
using Path = System.IO.Path;
using Directory = System.IO.Directory;

namespace Runner.Core.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
    {
        /// <summary>
        /// Removes master task impact contacts that belong to a master connection other than the
        /// one now established.
        /// </summary>
        private async Task RemoveForeignMasterTaskImpactContactsFromListAsync()
        {
            var impactContacts = Contacts.OfType<MasterTaskImpactContactViewModel>().Select(x => x.Contact).ToList();
            // The Guid comes from the first master connection contact whose status is Established.
            // With no such connection it falls back to Guid.Empty, and impact contacts are
            // compared against that instead.
            var masterGuid = Contacts.OfType<MasterConnectionContactViewModel>()
                .FirstOrDefault(x => x.ConnectionStatus == Statuses.ConnectionStatus.Established)?.Contact?.Guid ?? Guid.Empty;
            var toRemove = impactContacts.Where(x => x.MasterConnectionGuid != masterGuid).ToList();
            foreach (var impactContact in toRemove)
            {
                // Even when a contact's connection Guid differs, it is removed only if it is
                // non-null, its master is found and its status is InProgress; all others stay in
                // the list.
                if (impactContact == null || !impactContact.MasterIsFound ||
                    impactContact.MasterTaskImpactStatus != MasterTaskImpactStatus.InProgress)
                    continue;

                await RemoveMasterTaskImpactContactsFromListAsync(impactContact);
            }
        }

        /// <summary>
        /// Nothing happens unless VerifyContactsLimit returns true.
        /// </summary>
        public async Task UpdateAllMasterTasks()
        {
            if (await VerifyContactsLimit())
            {
                // The search service is refreshed with the current chats and contacts before it is
                // asked for the connected contact, so the lookup sees the present list.
                CommandExecutionService.Services.ContactSearchingService.UpdateAllContactsAndChatsInService(
                    _chatViewModels, Contacts);
                var connectedContact = CommandExecutionService.Services.ContactSearchingService.GetConnectedContact();
                if (connectedContact == null)
                {
                    var args = new MessageBoxArgs
                    {
                        Header = Resources.MainWindowViewModel_NoActiveConnection,
                        Buttons = MessageBoxButtons.Ok,
                        Message =
                            Resources.MainWindowViewModel_NoConnectionToEvvivioMaster
                    };

                    await ShowMessageBoxInteraction.Handle(args);
                }
                else
                {
                    // Existing contacts that the connected contact accepts as its Runner server
                    // contacts are passed as a list of MasterTaskContact. Cast throws
                    // InvalidCastException if any of them is another type. The full contact list
                    // goes in as the second list.
                    var masterTasksViewModel = new MasterTasksViewModel(connectedContact, Contacts
                                .Select(x => x.Contact).Where(connectedContact.IsRunnerServerContact)
                                .Cast<MasterTaskContact>()
                                .ToList(),
                            Contacts.Select(x => x.Contact).ToList());

                    var selectedMasterTasksViewModel = await ShowMasterProjectsInteraction.Handle(masterTasksViewModel);

                    // Only entries flagged Edited are applied. Unedited ones leave the contact
                    // list unchanged.
                    var editedInfos = selectedMasterTasksViewModel.MasterProjectsFinalInfo.Where(x => x.Edited).ToList();

                    foreach (var nextEditedInfo in editedInfos)
                    {
                        // A matching Guid means the contact already exists and is updated in
                        // place; otherwise a new view model is created.
                        if (Contacts.Where(x=>x.Contact.Guid.Equals(nextEditedInfo.MasterTaskContact.Guid)).Count() > 0)
                        {
                            var editedContact =
                            Contacts.First(x => x.Contact.Guid.Equals(nextEditedInfo.MasterTaskContact.Guid)) as
                                MasterTaskContactViewModel;
                            editedContact.Contact.Version = nextEditedInfo.MasterTaskContact.Version;
                            // UpdateAdditionalInfo runs after Version is copied and before the
                            // download time, stored names, project id and connection Guid are
                            // copied.
                            editedContact.UpdateAdditionalInfo();
                            editedContact.Contact.DownloadDateTime = nextEditedInfo.MasterTaskContact.DownloadDateTime;
                            editedContact.Contact.StoredMasterConnectionName =
                                nextEditedInfo.MasterTaskContact.StoredMasterConnectionName;
                            editedContact.Contact.StoredMasterProjectId = nextEditedInfo.MasterTaskContact.StoredMasterProjectId;
                            editedContact.Contact.StoredMasterProjectName = nextEditedInfo.MasterTaskContact.StoredMasterProjectName;
                            editedContact.Contact.MasterConnectionGuid = nextEditedInfo.MasterTaskContact.MasterConnectionGuid;
                        }
                        else
                        {
                            var newMasterTaskContactViewModel =
                                new MasterTaskContactViewModel(nextEditedInfo.MasterTaskContact)
                                {
                                    ContactIcon = IconHelper.GetIcon(nextEditedInfo.MasterTaskContact.DisplayStyle)
                                };

                            // New contacts get the same shared commands that the other contact
                            // view models are given through SetCommands.
                            newMasterTaskContactViewModel.SetCommands(RemoveContactReactiveCommand,
                                EditContactReactiveCommand, ClearChatHistoryReactiveCommand,
                                OpenHistoryFolderReactiveCommand, MoveContactWithPriorityReactiveCommand);

                            // The same index is used for _contactList and _chatViewModels, so a
                            // contact and its chat stay at matching positions.
                            var insertIndex = GetContactInsertIndex(newMasterTaskContactViewModel);
                            _contactList.Insert(insertIndex, newMasterTaskContactViewModel);

                            var chatViewModel =
                                new ChatViewModel(nextEditedInfo.MasterTaskContact.Guid, LoadPartialHistoryReactiveCommand);
                            _chatViewModels.Insert(insertIndex, chatViewModel);

                            // Links the contact with its chat in the unread message service, so
                            // that service can track unread messages for this contact.
                            _unreadMessageService.SetBind(newMasterTaskContactViewModel, chatViewModel);

                            // If this is the only contact in the list, it becomes the selection,
                            // so the view is not left with nothing selected.
                            if (_contactList.Count == 1)
                            {
                                SelectedContactViewModel =
                                    ((MasterTaskContactViewModel)_contactList.Items.FirstOrDefault());
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Opens the settings dialog with the current model and a license flag. The result is
        /// applied and saved only when the dialog returns a value and one of five fields has
        /// changed.
        /// </summary>
        public async Task UpdateSettings()
        {
            var projectData = new AllSettingsWindowData
            {
                SettingsModel = _settingsModel,
                DisplayedData = new DisplayedData
                {
                    HaveLicense = CheckLicense()
                }
            };
            var editedSettings = await ShowSettingsDialogInteraction.Handle(projectData);

            // These five fields are the only ones compared. A result that differs only in other
            // fields is neither applied nor written.
            if (editedSettings != null && 
                (editedSettings.SettingsModel.Language != _settingsModel.Language ||
                    editedSettings.SettingsModel.Theme != _settingsModel.Theme ||
                    editedSettings.SettingsModel.ExistingProjectActionType != _settingsModel.ExistingProjectActionType ||
                    editedSettings.SettingsModel.RemoveSelectOrderHistory != _settingsModel.RemoveSelectOrderHistory ||
                    editedSettings.SettingsModel.MessagesPortion != _settingsModel.MessagesPortion))
            {
                // The history service gets the new message portion before the model is replaced
                // and written.
                Locator.Current.GetRequiredService<IHistoryService>().MessagesPortion = editedSettings.SettingsModel.MessagesPortion;

                _settingsModel = editedSettings.SettingsModel;
                await Settings.WriteSettingsAsync(_settingsModel);
            }
        }

        /// <summary>
        /// Flips the panel flag and passes the new value to the view.
        /// </summary>
        private async Task ChangeCommandsIconVisibility()
        {
            IsVisibleCommandsPanel = !IsVisibleCommandsPanel;
            await ChangeCommandsIconInteraction.Handle(IsVisibleCommandsPanel);
        }

        /// <summary>
        /// Closes an open panel whatever contact is selected (its close button, a contact switch, a
        /// command's start).
        /// </summary>
        private async Task HideCommandsIconVisibility()
        {
            // The view is told only when the panel was open, so a closed panel gets no second
            // signal.
            if (IsVisibleCommandsPanel)
            {
                IsVisibleCommandsPanel = false;
                await ChangeCommandsIconInteraction.Handle(false);
            }
        }

        /// <summary>
        /// Closes the panel when the selected contact is not a task, connection or impact contact
        /// view model. A null selection matches these not-patterns too, so it also closes the
        /// panel.
        /// </summary>
        private async Task HideCommandsIconVisibilityIfNotNeeded()
        {
            if (IsVisibleCommandsPanel && SelectedContactViewModel is not TaskContactViewModel and not ConnectionContactViewModel and not ImpactContactViewModel)
            {
                // The flag is known to be true here, so flipping it always sets false.
                IsVisibleCommandsPanel = !IsVisibleCommandsPanel;
                await ChangeCommandsIconInteraction.Handle(IsVisibleCommandsPanel);
            }
        }
        
        /// <summary>
        /// Moves the given contact so it sits just before the first other non-Runner contact,
        /// scanning from the top, whose priority is at most its own. If there is none, it moves to
        /// the end.
        /// </summary>
        private async Task SwitchToNextContact(ContactViewModel contactViewModel)
        {
            // The selected contact's Guid is saved first, because Move shifts indexes and the
            // selection is found again by Guid.
            var selectedContactGuid = SelectedContactViewModel.ContactGuid;
            var isFinded = false;
            // selectedIndex is the position of the contact being moved, which need not be the
            // selected one.
            int selectedIndex = _contactList.Items.IndexOf(contactViewModel);
            SortPriority sortPriority = SortPriorityConverter.GetSortPriority(contactViewModel);
            foreach (var contact in _contactList.Items)
            {
                // The contact being moved is skipped, matched by both display name and Guid; the
                // Runner contact stays first.
                if (contact is Contacts.Runner.RunnerContactViewModel || contactViewModel.DisplayName.Equals(contact.DisplayName) && contactViewModel.ContactGuid.Equals(contact.ContactGuid))
                {
                    continue;
                }
                else
                {
                    var contactSortPriority = CalculateSortPriority(contact);
                    if (contactSortPriority <= sortPriority)
                    {
                        var contactIndex = _contactList.Items.IndexOf(contact);
                        // Move takes the item out before inserting, so later targets shift down by
                        // one. With [R, A, B, C] and A at 1 moving before C at 3, the target
                        // becomes 2, giving [R, B, A, C].
                        if (contactIndex > selectedIndex) 
                            contactIndex--;
                        if (selectedIndex != contactIndex)
                            _contactList.Move(selectedIndex, contactIndex);
                        // Reselect by the saved Guid; that may be the Runner contact, which stays first.
                        SelectedContactViewModel = _contactList.Items.First(x => x.ContactGuid == selectedContactGuid);
                        isFinded = true;
                        break;
                    }
                }
            }

            if (!isFinded)
            {
                // No contact has a priority at or below the moved one, so it goes to the last
                // position.
                _contactList.Move(selectedIndex, _contactList.Count - 1);
                SelectedContactViewModel =
                    _contactList.Items.First(x => x.ContactGuid == selectedContactGuid);
            }

            // The view gets the selected contact's index after the move.
            await SwitchSelectedContactInteraction.Handle(_contactList.Items.IndexOf(SelectedContactViewModel));
        }
    }
}
