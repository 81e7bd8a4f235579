/*
 * Replies to questions about how the runner is doing with a random status phrase. The constructor
 * sets up the templates, CreateArgs saves the user's message and language, and Execute sends that
 * message to the current contact and then the chosen answer. Execute needs the arguments from
 * CreateArgs, so the two must be called in that order for each message.
 */
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;

namespace Runner.Core.Models.ChatCommands.TalkingCommands;

/// <summary>
/// Команда для вывода в чате фразы состояния Робота
/// </summary>
public class AskHowAreYouCommand : IChatTalkingCommand
{
    /// <summary>
    /// Set once by FillTemplates during construction.
    /// </summary>
    public List<CommandTemplate> CommandTemplates { get; private set; }
    
    public string DefaultCommandText => ChatMessageBuilder.AskHowAreYouDefaultCommand();
    
    public ChatTalkingArgs ChatTalkingArgs { get; private set; }
    
    private readonly string[] _russianAnswers = { "Хорошо :)", "Нормально", "Приболел :(", "Работаю!", "Да неплохо :)" };
    
    private readonly string[] _englishAnswers = { "Good :)", "Fine", "I'm sick :(", "Working!", "Not bad :)" };

    public AskHowAreYouCommand()
    {
        FillTemplates();
    }

    /// <summary>
    /// The echoed user message goes out before the answer so the chat reads as question then reply.
    /// </summary>
    public async Task Execute(ICommandExecutionService serviceForCommands)
    {
        await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(ChatTalkingArgs.UserMessage, MessageReceiverContactType.Current);
        await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(GetAnswer());
    }

    /// <summary>
    /// Only the text and language are stored; additionalArguments is dropped.
    /// </summary>
    public void CreateArgs(string userMessage, Language language, List<object> additionalArguments)
    {
        ChatTalkingArgs = new ChatTalkingArgs()
        {
            Language = language,
            UserMessage = userMessage
        };
    }
    
    /// <summary>
    /// With five phrases per language the random index runs from 0 to 4. Any language besides
    /// Russian gets an English phrase.
    /// </summary>
    private string GetAnswer()
    {
        switch (ChatTalkingArgs.Language)
        {
            case Language.Russian:
                return _russianAnswers[new Random().Next(0, _russianAnswers.Length)];
            case Language.English:
            default:
                return _englishAnswers[new Random().Next(0, _englishAnswers.Length)];
        }
    }

    /// <summary>
    /// Every template here, Russian and English, uses the character-chain type.
    /// </summary>
    private void FillTemplates()
    {
        CommandTemplates = new List<CommandTemplate>();
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "как ты", "как дела", "как себя чувствуешь", "чокак", "чокаг", "чекаг", "чёкаг"}, 
            Language.Russian, CommandTemplateType.CharactersChain));
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "what's up", "wasup", "how are ", "чокак", "wazup"}, 
            Language.English, CommandTemplateType.CharactersChain));
    }
}
