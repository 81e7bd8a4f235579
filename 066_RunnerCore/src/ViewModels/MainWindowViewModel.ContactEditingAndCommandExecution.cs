/*
 * Handles editing of connection, task and impact contacts, and runs chat action commands. Each
 * edit method copies the contact's current values into an Old*Data snapshot, then passes the live
 * contact to an edit interaction. When CompareData on the snapshot returns false, nothing is
 * saved. Otherwise the result is persisted through ContactService, and on any exception the
 * snapshot is restored into the result and an error message is sent. ExecuteCommands builds a
 * command, refreshes the search service's view of contacts and chats, and may stop a task start
 * whose parameters failed to load.
 */
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Arguments;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.OldData;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;
using Runner.Core.Localization;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Services;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Tasks;
using System;
using System.Collections.Concurrent;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Runner.Core.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
{
    #region KEY BINDINGS

    #region commands


    private async Task EditConnectionsContacts(MasterConnectionContactViewModel masterConnectionContactViewModel)
    {
        var masterConnectionContact = masterConnectionContactViewModel.Contact;

        var oldMasterConnectionData = new OldMasterConnectionData();
        // The snapshot is taken before the interaction so that the pre-edit values stay available
        // for comparison, for the old display name passed to the service, and for rollback.
        oldMasterConnectionData.CloneData(masterConnectionContact);

        var res = await EditMasterConnectionContactInteraction.Handle(masterConnectionContact);

        if (!oldMasterConnectionData.CompareData(res))
            return;

        try
        {
            // The service receives both the edited contact and the display name it had before
            // editing.
            res = await ContactService.EditMasterConnectionContactAsync(res,
                oldMasterConnectionData.DisplayName);

            // Fields from the saved result are copied onto the contact object that the view model
            // holds.
            masterConnectionContact.Address = res.Address;
            masterConnectionContact.Login = res.Login;
            masterConnectionContact.PasswordHash = res.PasswordHash;

            masterConnectionContact.DisplayStyle.DisplayName = res.DisplayStyle.DisplayName;
            masterConnectionContact.AutoConnect = res.AutoConnect;

            // These are the task contacts bound to this connection, matched by
            // MasterConnectionGuid against the edited connection's Id.
            var taskContacts = _contactList.Items.Where(p =>
                p is MasterTaskContactViewModel masterTaskContactViewModel && masterTaskContactViewModel.Contact
                .MasterConnectionGuid == res.Id);

            // Each task stores the connection's new display name, is re-saved, and then refreshes
            // its view model. The saves are awaited one after another, so a failure stops the loop
            // at that task.
            foreach (var item in taskContacts)
            {
                var taskContact = (MasterTaskContactViewModel)item;

                taskContact.Contact.StoredMasterConnectionName = res.DisplayStyle.DisplayName;

                await ContactService.EditMasterTaskContactAsync(taskContact.Contact,
                    taskContact.DisplayStyle.DisplayName);

                taskContact.UpdateStoredConnectionName();
            }
        }
        catch (Exception ex)
        {
            // Snapshot values are written back into res, and the exception text is inserted into
            // the localized error format.
            oldMasterConnectionData.RestoreContact(res);
            await _messagesManager.MakeAndSendErrorMessage(string.Format(Resources
                .MainWindowViewModel_ContactEditingError, ex.Message));
        }
    }

    private async Task EditMasterTaskContact(MasterTaskContactViewModel masterTaskContactViewModel)
    {
        var masterTaskContact = masterTaskContactViewModel.Contact;

        var oldMasterTaskData = new OldMasterTaskData();
        oldMasterTaskData.CloneData(masterTaskContact);

        var res = await EditMasterTaskContactInteraction.Handle(masterTaskContact);

        if (!oldMasterTaskData.CompareData(res))
            return;

        try
        {
            res = await ContactService.EditMasterTaskContactAsync(res, oldMasterTaskData.DisplayName);
            
            // The saved result is applied to the task view model.
            await UpdateTaskContactAsync(masterTaskContactViewModel, res);
        }
        catch (Exception ex)
        {
            oldMasterTaskData.RestoreContact(res);
            await _messagesManager.MakeAndSendErrorMessage(string.Format(Resources
                .MainWindowViewModel_ContactEditingError, ex.Message));
        }
    }

    private async Task EditMasterTaskImpactContact(MasterTaskImpactContactViewModel masterTaskImpactContactViewModel)
    {
        // Impact information is refreshed before the snapshot, so both the snapshot and the dialog
        // see the updated data.
        await UpdateMasterTaskImpactContactInformationAsync(masterTaskImpactContactViewModel);

        var impactContact = masterTaskImpactContactViewModel.Contact;

        var oldData = new OldMasterTaskImpactData();
        oldData.CloneData(impactContact);

        var res = await EditMasterTaskImpactContactInteraction.Handle(impactContact);

        if (!oldData.CompareData(res))
            return;

        try
        {
            impactContact.DisplayStyle.IconLetters = res.DisplayStyle.IconLetters;
            impactContact.DisplayStyle = res.DisplayStyle;

            // The icon is rebuilt from the new display style so the list shows the edited letters.
            masterTaskImpactContactViewModel.ContactIcon = IconHelper.GetIcon(res.DisplayStyle);

            impactContact.Description = res.Description;

            // Here the local fields are changed first and then persisted. A failure leaves the
            // live contact edited, while the snapshot is restored into res.
            await ContactService.UpdateMasterTaskImpactContactAsync(masterTaskImpactContactViewModel.Contact);
        }
        catch (Exception ex)
        {
            oldData.RestoreContact(res);
            await _messagesManager.MakeAndSendErrorMessage(string.Format(Resources
                .MainWindowViewModel_ContactEditingError, ex.Message));
        }
    }

    /// <summary>
    /// The ReactiveUI source generator turns this method into a command property that the view can
    /// bind.
    /// </summary>
    [ReactiveCommand]
    private async Task ExecuteCommands(IChatCommandArgs chatCommandArgs)
    {
        var command = CommandExecutionService.InitializeChatActionCommand(chatCommandArgs);
        // The searching service is refreshed with the current chats and contacts before the
        // command runs.
        CommandExecutionService.Services.ContactSearchingService.UpdateAllContactsAndChatsInService(_chatViewModels,
            Contacts);

        // The subscription is disposed when the method exits, including the early return below.
        using var _ = SubscribeToCommandEvent(command);

        // The contact may be null when no contact matches the target Guid.
        var contact = Contacts.FirstOrDefault(p => p.IsId(chatCommandArgs.TargetContactGuid));

        // The parameter check runs only when a task contact with parameters is being started.
        // Other commands go straight to CanRunCommand.
        if (command is StartTaskCommand && contact is TaskContactViewModel { HasParameters: true } &&
            contact is not null && _parameterService is not null)
        {
            var projectParameters = await _parameterService.LoadParametersAsync(contact.Contact.Paths.ContactPath);

            // A startup parameter set without errors opens the properties window and then still
            // runs the command. Parameters with errors abort the run. Any other result falls
            // through.
            if (projectParameters is { IsStartup: true, HasError: false })
                await contact.ShowPropertiesWindowCommand.Execute();
            else if (projectParameters is { HasError: true })
            {
                await _messagesManager.MakeAndSendRunnerMessage(Resources.ParameterWindow_InvalidParameterMessage);

                // The commands panel is hidden, and its icon is reset through the interaction,
                // before returning without running.
                IsVisibleCommandsPanel = false;
                await ChangeCommandsIconInteraction.Handle(false);

                return;
            }
        }

        // The command executes only when the service allows it. Otherwise the method ends
        // silently.
        if (await CommandExecutionService.CanRunCommand(command))
        {
            await command.Execute(CommandExecutionService);
        }
    }

    #endregion // commands

    #endregion
}
