/*
 * Runs the chat command that connects the runner to a master server for a connection contact.
 * Execute first checks that the target is a connection contact that can connect and that no other
 * contact already reports a connection. It then points the ConnectionSource and Connection message
 * receiver types at the source and target chats and histories, builds a master connector from the
 * contact's stored credentials and connects. Handlers on the hub connection keep the contact
 * status in step with later loss and restoration of the link. CreateArgs or CreateDefaultArgs must
 * run before Execute, because Execute reads CommandArgs without a null check.
 */
using MasterApiVersions;
using VALVINOR.Master;
using Microsoft.AspNetCore.SignalR.Client;
using ObsaNex.MasterConnection.MasterConnectors;
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts.Connections;
using Runner.Core.InterfaceOptions;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.Statuses;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Splat;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Runner.Core.Models.ChatCommands.ActionCommands;

public class ConnectCommand : IChatActionCommand
{
    #region Fields

    /// <summary>
    /// Holds the options most recently raised through UserInterfaceStateChanged; each Execute call
    /// replaces it with a new instance that hides the commands.
    /// </summary>
    private UserInterfaceOptions? _userInterfaceOptions;

    #endregion


    #region Properties

    public List<CommandTemplate> CommandTemplates { get; private set; }
    /// <summary>
    /// Holds a ConnectArgs instance once CreateArgs or CreateDefaultArgs has run; Execute casts it
    /// directly, so any other argument type throws there.
    /// </summary>
    public IChatCommandArgs? CommandArgs { get; private set; }
    public string DefaultCommandText => ChatMessageBuilder.Connect();

    #endregion


    #region Constructors

    public ConnectCommand()
    {
        // The templates are built once per instance, so CommandTemplates is never null after
        // construction.
        FillTemplates();
    }

    #endregion


    #region Events

    public event EventHandler<UserInterfaceOptions>? UserInterfaceStateChanged;

    #endregion


    #region Methods

    /// <summary>
    /// The method returns after sending chat messages in every path, whether the connection
    /// succeeds, fails or is refused. Only the connect sequence is wrapped in try/catch; a null
    /// serviceForCommands or missing contacts throw from this method.
    /// </summary>
    public async Task Execute(ICommandExecutionService? serviceForCommands)
    {
        _userInterfaceOptions = new UserInterfaceOptions
        {
            AreVisibleCommands = false
        };

        // The commands are hidden before any check, so subscribers see this event even when the
        // command is then refused.
        UserInterfaceStateChanged?.Invoke(this, _userInterfaceOptions);

        var args = (ConnectArgs)CommandArgs!;

        var targetContact = serviceForCommands.Services.ContactSearchingService!.GetContactByGuid(CommandArgs!
            .TargetContactGuid);

        // Only connection contacts can be connected; any other contact type gets the contact-type
        // refusal in the final else branch.
        if (targetContact is ConnectionContactViewModel connectionContactViewModel)
        {
            if (connectionContactViewModel.CanConnect)
            {
                // The echoed user message carries CommandPrefix here, while the refusal branches
                // below echo the bare MessageForChat.
                await serviceForCommands.Managers.MessagesManager!.MakeAndSendUserMessage(
                    ChatMessageBuilder.CommandPrefix() + args.MessageForChat,
                    MessageReceiverContactType.Current);

                // The service keeps one MasterConnector, so a second connection is refused while
                // any contact reports a connected display name; this happens before receivers or
                // status are changed.
                string? connectedContactName = serviceForCommands.Services.ContactSearchingService!
                    .FindConnectedContactDisplayName();

                if (!string.IsNullOrWhiteSpace(connectedContactName))
                {
                    await serviceForCommands.Managers.MessagesManager!.MakeAndSendRunnerAlreadyConnectedMessage(
                        connectedContactName);

                    return;
                }

                // Set message receivers to logger for connection command.
                ContactViewModel sourceContact =
                    serviceForCommands.Services.ContactSearchingService!.GetContactByGuid(args.SourceContactGuid);

                ChatViewModel sourceContactChat =
                    serviceForCommands.Services.ContactSearchingService!.GetChatByGuid(args.SourceContactGuid);

                // Routes the ConnectionSource message type to the chat and history of the contact
                // the command was typed in, so progress messages for this connection appear there.
                serviceForCommands.Managers.MessagesManager!.MessagesSender.SetNewReceiversForContactType(
                new List<IMessageReceiver>
                {
                    new ChatMessageReceiver(sourceContactChat, MessageReceiverContactType.ConnectionSource),
                    new HistoryMessageReceiver(sourceContact.Contact, MessageReceiverContactType.ConnectionSource)
                }, MessageReceiverContactType.ConnectionSource);

                // Set message receivers for connection contact.
                ChatViewModel connectionContactChat =
                    serviceForCommands.Services.ContactSearchingService!.GetChatByGuid(args.TargetContactGuid);

                // Routes the Connection message type to the target contact's own chat and history.
                serviceForCommands.Managers.MessagesManager!.MessagesSender.SetNewReceiversForContactType(
                new List<IMessageReceiver>
                {
                    new ChatMessageReceiver(connectionContactChat, MessageReceiverContactType.Connection),
                    new HistoryMessageReceiver(targetContact.Contact, MessageReceiverContactType.Connection)
                }, MessageReceiverContactType.Connection);

                await serviceForCommands.Managers.MessagesManager.MakeAndSendStartConnectingMessage(
                    targetContact.DisplayName);
                // Connecting status is set before ConnectAsync; the check after the await relies
                // on it to detect a disconnect issued meanwhile.
                connectionContactViewModel.Contact.SetConnectingStatus();

                try
                {
                    var runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();
                    // The stored PasswordHash is decrypted here and passed with the address and
                    // login; the resulting connector is read back through the service's
                    // MasterConnector property.
                    runnerConnectionsService
                        .CreateMasterConnector(connectionContactViewModel.Contact.Address,
                            connectionContactViewModel.Contact.Login,
                            MasterPasswordEncryption.DecryptPassword(connectionContactViewModel.Contact
                                .PasswordHash));
                    // Connect to master.
                    await runnerConnectionsService.MasterConnector!.ConnectAsync();
                    
                    // Subscribed only after the first ConnectAsync completes, so these handlers
                    // react to later changes of an established link. A close with a null error, or
                    // one after the status is already Disconnected, is ignored, which keeps a
                    // deliberate disconnect from being reported as a lost connection.
                    runnerConnectionsService.MasterConnector.HubConnection.Closed += async error =>
                    {
                        if (connectionContactViewModel.Contact.Status != ConnectionStatus.Disconnected && error != null)
                        {
                            connectionContactViewModel.Contact.SetDisconnectedStatus();
                            serviceForCommands.CallDisconnectedFromMasterEvent();
                            await serviceForCommands.Managers.MessagesManager
                                .MakeAndSendConnectionLostMessage(
                                    targetContact.DisplayName, error.Message);
                        }
                    };
                    // A reconnect attempt puts the contact back to Connecting and tells the chat
                    // the link is being restored.
                    runnerConnectionsService.MasterConnector.HubConnection.Reconnecting += async error =>
                    {
                        connectionContactViewModel.Contact.SetConnectingStatus();
                        await serviceForCommands.Managers.MessagesManager.MakeAndSendRestoringConnectionMessage(
                            targetContact.DisplayName);
                    };
                    // On reconnection the status and the connected event are restored with the
                    // same address and login as the first connection.
                    runnerConnectionsService.MasterConnector.HubConnection.Reconnected += async error =>
                    {
                        connectionContactViewModel.Contact.SetConnectedStatus();
                        serviceForCommands.CallConnectedToMasterEvent(
                            connectionContactViewModel.Contact.Address,
                            connectionContactViewModel.Contact.Login);
                        await serviceForCommands.Managers.MessagesManager.MakeAndSendConnectionRestoredMessage(
                            targetContact.DisplayName);
                    };

                    // DisconnectCommand sets the status to Disconnected and cancels the
                    // connector's token while a connect is pending. Seeing anything but Connecting
                    // here means the attempt was cancelled, so the fresh link and any queue
                    // connection are torn down without a connected message.
                    if (connectionContactViewModel.Contact.Status != ConnectionStatus.Connecting)
                    {
                        await runnerConnectionsService.MasterConnector.DisconnectAsync();

                        if (runnerConnectionsService.QueueConnection != null)
                        {
                            await runnerConnectionsService.QueueConnection.StopAsync();
                            await runnerConnectionsService.QueueConnection.DisposeAsync();
                        }

                        return;
                    }

                    // Masters at version 1.31.2 or later are sent the machine's client info
                    // through the hub method UpdateRunnerInfoExtAsync; older masters are skipped.
                    if (runnerConnectionsService.MasterConnector.MasterVersion >= new Version(1, 31, 2))
                    {
                        var clientInfo = MachineInfo.CreateClientInfo();
                        await runnerConnectionsService.MasterConnector.HubConnection.InvokeAsync(
                            "UpdateRunnerInfoExtAsync", clientInfo);
                    }

                    // The queue connection starts only when the master supports
                    // ApiVersions.QueueItems and the service has a QueueConnection; otherwise the
                    // runner stays connected without it.
                    if (runnerConnectionsService.MasterConnector.MasterVersion >=
                        ApiVersions.QueueItems)
                    {
                        if (runnerConnectionsService.QueueConnection != null)
                        {
                            await runnerConnectionsService.QueueConnection.StartAsync();
                        }
                    }

                    // Connected status and the connected event come only after the
                    // version-dependent setup succeeds, so a failure there is reported as a failed
                    // connection.
                    connectionContactViewModel.Contact.SetConnectedStatus();
                    serviceForCommands.CallConnectedToMasterEvent(
                        connectionContactViewModel.Contact.Address,
                        connectionContactViewModel.Contact.Login);

                    await serviceForCommands.Managers.MessagesManager!.MakeAndSendConnectedMessage(
                        targetContact.DisplayName);

                    await serviceForCommands.Managers.MasterManager!.UpdateMasterTaskImpactContacts();
                }
                catch (Exception error)
                {
                    // Any exception from creating, connecting or setting up lands here. The
                    // failure message is skipped when the status is already Disconnected, for
                    // example after a cancel by DisconnectCommand, so a cancelled attempt is not
                    // reported twice.
                    if (connectionContactViewModel.Contact.Status != ConnectionStatus.Disconnected)
                    {
                        connectionContactViewModel.Contact.SetDisconnectedStatus();
                        serviceForCommands.CallDisconnectedFromMasterEvent();

                        await serviceForCommands.Managers.MessagesManager
                            .MakeAndSendConnectingFailedMessage(
                                targetContact.DisplayName, error.Message);
                    }
                }
            }
            else
            {
                // The contact can be connected in general but its current status does not allow
                // it, so the command is echoed and refused without touching receivers.
                await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(
                    CommandArgs!.MessageForChat, MessageReceiverContactType.Current);

                await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(
                    ChatMessageBuilder.ConnectionsStatusNotAllowToExecuteCommand(targetContact.DisplayName));
            }
        }
        else
        {
            // Reached for non-connection contacts, including the case where the lookup returns a
            // contact of another type.
            await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(
                CommandArgs!.MessageForChat, MessageReceiverContactType.Current);

            await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(
                ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContact.DisplayName));
        }
    }

    /// <summary>
    /// The message goes to chat unchanged, and the command acts on targetContactGuid while the
    /// source is the contact the message was typed in. additionalArgs is not used.
    /// </summary>
    public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid targetContactGuid,
        List<object> additionalArgs)
    {
        CommandArgs = new ConnectArgs
        {
            MessageForChat = chatMessage,
            SourceContactGuid = selectedContactGuid,
            TargetContactGuid = targetContactGuid
        };
    }

    /// <summary>
    /// Source and target are both the selected contact, which must not be null, and the message is
    /// the default command text.
    /// </summary>
    public void CreateDefaultArgs(Contacts.IContact? selectedContact, List<object> additionalArgs)
    {
        CommandArgs = new ConnectArgs
        {
            MessageForChat = DefaultCommandText,
            SourceContactGuid = selectedContact!.Guid,
            TargetContactGuid = selectedContact.Guid
        };
    }

    private void FillTemplates()
    {
        CommandTemplates = new List<CommandTemplate>
        {
            new CommandTemplate("connect", Language.English, CommandTemplateType.Word),
            new CommandTemplate("conectar", Language.Spanish, CommandTemplateType.Word),
            new CommandTemplate("conectar", Language.Portuguese, CommandTemplateType.Word)
        };

        // The Russian entries are character chains rather than whole words, so each stem is turned
        // into templates by CreateTemplates.
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[]
        {
            "подключ",
            "соедин"
        }, Language.Russian, CommandTemplateType.CharactersChain));
    }

    #endregion
}
