/*
 * Runs the chat command that ends or cancels a runner's connection to a master for a connection
 * contact. Execute refuses targets that are not connection contacts or whose CanDisconnect is
 * false. Otherwise it routes the DisconnectionSource message type to the source contact's chat and
 * history. A connected contact first has its master licenses released and running tasks stopped,
 * then its connector disconnected. A contact still connecting has its pending connect cancelled
 * through the connector's cancellation token. In both cases the contact ends as Disconnected and
 * the disconnected event is raised. As with the other commands, CreateArgs or CreateDefaultArgs
 * must run before Execute.
 */
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Tasks;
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

public class DisconnectCommand : IChatActionCommand
{
    #region Fields

    private UserInterfaceOptions? _userInterfaceOptions;

    #endregion


    #region Properties

    public IChatCommandArgs? CommandArgs { get; private set; }
    public List<CommandTemplate> CommandTemplates { get; private set; }
    public string DefaultCommandText => ChatMessageBuilder.Disconnect();

    #endregion


    #region Constructors

    public DisconnectCommand()
    {
        FillTemplates();
    }

    #endregion


    #region Events

    public event EventHandler<UserInterfaceOptions>? UserInterfaceStateChanged;

    #endregion


    #region Methods

    public async Task Execute(ICommandExecutionService? serviceForCommands)
    {
        _userInterfaceOptions = new UserInterfaceOptions
        {
            AreVisibleCommands = false
        };

        UserInterfaceStateChanged?.Invoke(this, _userInterfaceOptions);

        // CommandArgs must already hold DisconnectArgs; a null value throws on the member access
        // below.
        var args = (DisconnectArgs)CommandArgs!;

        var targetContact = serviceForCommands.Services.ContactSearchingService!.GetContactByGuid(CommandArgs!
            .TargetContactGuid);

        // Both refusal paths echo the bare message without CommandPrefix and return before any
        // receiver or status change.
        if (targetContact is not ConnectionContactViewModel connectionContactViewModel)
        {
            await serviceForCommands.Managers.MessagesManager!.MakeAndSendUserMessage(
                CommandArgs!.MessageForChat, MessageReceiverContactType.Current);

            await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(
                ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContact.DisplayName));

            return;
        }

        if (!connectionContactViewModel.CanDisconnect)
        {
            await serviceForCommands.Managers.MessagesManager!.MakeAndSendUserMessage(
                CommandArgs!.MessageForChat, MessageReceiverContactType.Current);

            await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(
                ChatMessageBuilder.ConnectionsStatusNotAllowToExecuteCommand(targetContact.DisplayName));

            return;
        }

        // Past the checks, the command is echoed with its prefix, as in ConnectCommand.
        await serviceForCommands.Managers.MessagesManager!.MakeAndSendUserMessage(
            ChatMessageBuilder.CommandPrefix() + args.MessageForChat,
            MessageReceiverContactType.Current);

        // Set message receivers to logger for disconnection command.
        ContactViewModel sourceContact =
            serviceForCommands.Services.ContactSearchingService!.GetContactByGuid(args.SourceContactGuid);

        ChatViewModel sourceContactChat =
            serviceForCommands.Services.ContactSearchingService!.GetChatByGuid(args.SourceContactGuid);

        serviceForCommands.Managers.MessagesManager!.MessagesSender.SetNewReceiversForContactType(
        new List<IMessageReceiver>
        {
            new ChatMessageReceiver(sourceContactChat, MessageReceiverContactType.DisconnectionSource),
            new HistoryMessageReceiver(sourceContact.Contact,
                MessageReceiverContactType.DisconnectionSource)
        }, MessageReceiverContactType.DisconnectionSource);

        var runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();

        // Connected takes the full teardown; any other status that passed CanDisconnect is treated
        // as a pending connect.
        if (connectionContactViewModel.ConnectionStatus == ConnectionStatus.Connected)
        {
            // Licenses are released and tasks stopped before DisconnectAsync, while the connector
            // is still connected.
            await ReleaseMasterLicense();

            await runnerConnectionsService!.MasterConnector!.DisconnectAsync();

            await serviceForCommands.Managers.MessagesManager.MakeAndSendDisconnectedMessage(
                targetContact.DisplayName);
        }
        else
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendConnectionCanceledMessage(
                targetContact.DisplayName);

            // Cancelling the token ends the pending connect; ConnectCommand then sees the
            // Disconnected status set below and tears down the new link without a failure message.
            runnerConnectionsService!.MasterConnector!.ConnectionCancellationTokenSource.Cancel();
        }

        // Both branches end here, so the contact is Disconnected and subscribers are notified
        // whichever way the link ended.
        connectionContactViewModel.Contact.SetDisconnectedStatus();
        serviceForCommands.CallDisconnectedFromMasterEvent();
    }
    /// <summary>
    /// Walks every contact of the main window. Any exception is swallowed so the disconnect itself
    /// still goes ahead, but it also skips the remaining contacts.
    /// </summary>
    private static async Task ReleaseMasterLicense()
    {
        try
        {
            var licenseService = Locator.Current.GetService<ILicenseService>();
            var mainViewModel = Locator.Current.GetService<MainWindowViewModel>();
            foreach (var contact in mainViewModel!.Contacts)
            {
                // Only task contacts holding a non-empty MasterLicense are released; contacts
                // without a license are left alone.
                if (contact!.Contact is ITaskContact taskContact
                    && !string.IsNullOrEmpty(taskContact.MasterLicense))
                {
                    await licenseService!.ReleaseLicense(taskContact);
                }

                // This pattern tests the view model entry itself, not its Contact, for an
                // Executing or Running task status.
                if (contact is ITaskContact
                    {
                        Status: 
                        TaskStatus.Executing or 
                        TaskStatus.Running
                    })
                {
                    var stopTaskArgs = new StopTaskArgs
                    {
                        MessageForChat = ChatMessageBuilder.StopRobotDefaultCommand(),
                        SourceContactGuid = contact.Contact.Guid,
                        TargetContactGuid = contact.Contact.Guid
                    };

                    // The stop goes through the same command execution service as chat input,
                    // using default stop arguments aimed at the task contact itself.
                    await mainViewModel.CommandExecutionService!
                        .InitializeChatActionCommand(stopTaskArgs)
                        .Execute(mainViewModel.CommandExecutionService);
                }
            }
        }
        catch { /* ignored */ }
    }
    public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid targetContactGuid,
        List<object> additionalArgs)
    {
        CommandArgs = new DisconnectArgs
        {
            MessageForChat = chatMessage,
            SourceContactGuid = selectedContactGuid,
            TargetContactGuid = targetContactGuid
        };
    }

    /// <summary>
    /// selectedContact must not be null; it becomes both source and target, with the default
    /// disconnect text as the message.
    /// </summary>
    public void CreateDefaultArgs(Contacts.IContact? selectedContact, List<object> additionalArgs)
    {
        CommandArgs = new DisconnectArgs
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
            new("disconnect", Language.English, CommandTemplateType.Word),
            new("desconectar", Language.Spanish, CommandTemplateType.Word),
            new("desconectar", Language.Portuguese, CommandTemplateType.Word)
        };

        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[]
        {
            "отключ",
            "отсоедин"
        }, Language.Russian, CommandTemplateType.CharactersChain));
    }

    #endregion
}
