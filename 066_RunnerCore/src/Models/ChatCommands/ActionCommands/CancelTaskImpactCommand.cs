using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.InterfaceOptions;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels.Contacts.Impacts;
using Splat;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Runner.Core.Models.ChatCommands.ActionCommands;

/// <summary>
/// Команда для отмены исполнения задания-воздействия
/// </summary>
public sealed class CancelTaskImpactCommand
    : IChatActionCommand
{
    /// <summary>
    /// Конструктор
    /// </summary>
    public CancelTaskImpactCommand()
    {
        // CommandArgs stays null until CreateArgs or CreateDefaultArgs runs; Execute then throws
        // NotSupportedException.
        this.FillTemplates();
    }




    #region interface IChatActionCommand


    /// <summary>
    /// Аргументы
    /// </summary>
    public IChatCommandArgs? CommandArgs { get; private set; }


    /// <summary>
    /// Варианты команд для вызова по клиентскому запросу
    /// </summary>
    public List<CommandTemplate>? CommandTemplates { get; private set; }

    /// <summary>
    /// Команда по умолчанию (если вместе с обращением к раннеру команда не указана)
    /// </summary>
    public string DefaultCommandText
    {
        get
        {
            return ChatMessageBuilder.CancelTaskImpactDefultCommand();
        }
    }

    /// <summary>
    /// Событие об изменении состояния интерфейса чата
    /// </summary>
    public event EventHandler<UserInterfaceOptions>? UserInterfaceStateChanged;

    /// <summary>
    /// Создание аргументов на основном информации из обращения клиента
    /// </summary>
    /// <param name="chatMessage">Сообщение в чате</param>
    /// <param name="selectedContactGuid">Идентификатор выбранного пользователем контакта</param>
    /// <param name="taskContactGuid">Идентификатор задания-воздействия, для которого вызывается команда в чате</param>
    /// <param name="additionalArguments">Дополнительные аргументы к команде</param>
    public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid taskContactGuid, List<object> additionalArguments)
    {
        this.CommandArgs = new CancelTaskImpactArgs()
        {
            MessageForChat = chatMessage,
            SourceContactGuid = selectedContactGuid,
            TargetContactGuid = taskContactGuid
        };
    }

    /// <summary>
    /// Создание аргументов команды по умолчанию
    /// (если пользователь не ввел команду в чате, а ввел только обращение к сотруднику или к роботу)
    /// </summary>
    /// <param name="selectedContact">Выбранный пользователем контакт - источник команды</param>
    /// <param name="additionalArguments">Дополнительные аргументы к команде</param>
    public void CreateDefaultArgs(IContact selectedContact, List<object> additionalArguments)
    {
        this.CommandArgs = new CancelTaskImpactArgs()
        {
            MessageForChat = this.DefaultCommandText,
            SourceContactGuid = selectedContact.Guid,
            TargetContactGuid = selectedContact.Guid
        };
    }

    /// <summary>
    /// Выполнить команду
    /// </summary>
    /// <param name="serviceForCommands">Интерфейс к сервису Раннера для исполнения команд, поступающих от пользователей в чатах</param>
    public async Task Execute(ICommandExecutionService serviceForCommands)
    {
        // Закрываем список команд для данного пользователя на время выполнения команды
        this._userInterfaceOptions = new UserInterfaceOptions { AreVisibleCommands = false };
        this.UserInterfaceStateChanged?.Invoke(this, this._userInterfaceOptions);

        // Any args of another type, or none, make the command fail instead of acting on a wrong
        // target.
        var args = this.CommandArgs as CancelTaskImpactArgs ?? throw new NotSupportedException();
        var targetContactGuid = args.TargetContactGuid;
        var targetContactViewModel = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(targetContactGuid);

        // Only master task-impact contacts can be cancelled; every other contact type, including
        // plain tasks, gets a runner message.
        if (targetContactViewModel is MasterTaskImpactContactViewModel masterTaskImpactContactViewModel)
        {
            // The connection service is looked up but not null-checked; a missing service or
            // master connector throws at the cancel call.
            var _runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();
            
            // Cancel permission comes from the task's own state on the view model, not from the
            // robot.
            if (masterTaskImpactContactViewModel.CanCancelTask)
            {
                await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);

                // Cancellation is a request to the central server by the task's identifier there;
                // no local robot is stopped and no receivers are changed.
                await _runnerConnectionsService.MasterConnector.MasterApi.StopTask(masterTaskImpactContactViewModel.Contact.IdInMaster);
            }
            else
            {
                await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
                // The final true argument matches the error calls in the other commands for a task
                // whose status refuses the command.
                await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(
                    ChatMessageBuilder.TaskStatusNotAllowToExecuteCommand(targetContactViewModel.DisplayName),
                    MessageReceiverContactType.Current, true);
            }
        }
        else
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
            // A null target contact, such as an unknown identifier, throws here when reading
            // DisplayName.
            await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContactViewModel.DisplayName));
        }
    }

    #endregion interface IChatActionCommand



    #region private methods

    /// <summary>
    /// Наполняет возможные варианты обращения к сотруднику от пользователя
    /// </summary>
    private void FillTemplates()
    {
        CommandTemplates = new List<CommandTemplate>();

        // Russian cancel words are stems matched as character chains, so "отмен" covers "отмена",
        // "отмени" and similar forms.
        this.CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "отмен", "анулир" },
                                                                                            Language.Russian, CommandTemplateType.CharactersChain));

        this.CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "cancel", "abolition", "repeal", "revocation" },
                                                                                            Language.English, CommandTemplateType.Word));

        // "call off" is two words, so it is matched as a character chain rather than a single
        // word.
        this.CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "call off" },
                                                                                            Language.English, CommandTemplateType.CharactersChain));

        // Spanish and Portuguese share both words, giving duplicate texts with different
        // languages.
        this.CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "cancelar", "anular" },
                                                                                            Language.Spanish, CommandTemplateType.Word));

        this.CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "cancelar", "anular" },
                                                                                            Language.Portuguese, CommandTemplateType.Word));
    }



    /// <summary>
    /// Состояние интерфейса в чате
    /// </summary>
    private UserInterfaceOptions _userInterfaceOptions;


    #endregion private methods
}
