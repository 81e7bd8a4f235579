/*
 * Answers a greeting in chat with a random greeting in the user's language. The constructor
 * registers the match templates, CreateArgs records the incoming message and its language, and
 * Execute first echoes that message to the current contact, then sends the runner's reply. Because
 * Execute depends on state that only CreateArgs sets, each message must go through CreateArgs
 * before Execute runs.
 */
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;

namespace Runner.Core.Models.ChatCommands.TalkingCommand;

/// <summary>
/// Команда для вывода приветственной фразы в чате
/// </summary>
public class SayHelloCommand : IChatTalkingCommand
{
    /// <summary>
    /// Built once by FillTemplates and not changed afterwards.
    /// </summary>
    public List<CommandTemplate> CommandTemplates { get; private set; }
    
    public string DefaultCommandText => ChatMessageBuilder.SayHelloDefaultCommand();
    
    public ChatTalkingArgs ChatTalkingArgs { get; private set; }
    
    private readonly string[] _russianAnswers = { "Приветствую!", "Привет!", "Хао", "Доброго времени суток!", "Здравствуйте :)" };
    
    private readonly string[] _englishAnswers = { "Greetings!", "Hi!", "Hao :)", "Good day!", "Hello :)" };

    public SayHelloCommand()
    {
        FillTemplates();
    }

    /// <summary>
    /// Both sends are awaited in turn, keeping the user line ahead of the reply.
    /// </summary>
    public async Task Execute(ICommandExecutionService serviceForCommands)
    {
        await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(ChatTalkingArgs.UserMessage, MessageReceiverContactType.Current);
        await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(GetAnswer());
    }

    /// <summary>
    /// The list of extra arguments is not used by this command.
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
    /// Picks one of five fixed phrases, with the index from 0 to 4 because Random.Next excludes its
    /// upper bound. Languages other than Russian use the English set.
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
    /// Russian greetings are registered as both character-chain and whole-word templates, English
    /// ones only as word templates.
    /// </summary>
    private void FillTemplates()
    {
        CommandTemplates = new List<CommandTemplate>();
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "здаров", "привет", "здравс"}, 
            Language.Russian, CommandTemplateType.CharactersChain));
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "хао", "хай", "здорова", "privet"}, 
            Language.Russian, CommandTemplateType.Word));
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "hello", "hi", "hi"}, 
            Language.English, CommandTemplateType.Word));
    }
}
