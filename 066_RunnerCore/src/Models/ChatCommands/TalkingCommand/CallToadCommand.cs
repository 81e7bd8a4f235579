/*
 * Answers a chat message that mentions a toad with a joking reply. The constructor builds the
 * match templates once, CreateArgs stores the current message and language, and Execute posts the
 * user's text to the current contact followed by a random answer. CreateArgs must run before each
 * Execute, because Execute and GetAnswer read only the ChatTalkingArgs it sets.
 */
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;

namespace Runner.Core.Models.ChatCommands.TalkingCommand;

/// <summary>
/// Команда вывода в чат фразы выражающей согласие на призыв жабы.
/// Своего рода экстрасенсорная команда - которую в принципе инициирует сообщение.
/// </summary>
public class CallToadCommand : IChatTalkingCommand
{
    /// <summary>
    /// Filled once from the constructor with Russian character-chain entries and an English word
    /// entry.
    /// </summary>
    public List<CommandTemplate> CommandTemplates { get; private set; }
    
    public string DefaultCommandText => ChatMessageBuilder.CallToadDefaultCommand();
    
    public ChatTalkingArgs ChatTalkingArgs { get; private set; }
    
    private readonly string[] _russianAnswers = { "Сам ты жаба! :Р", "От жабы слышу! :)", "Ква-ква-ква", "*звуки болотного бурчания*", "Нет, ты пупырчатый)" };
    
    private readonly string[] _englishAnswers = { "You are a toad! :Р", "I hear this from a toad! :)", "Сroak croak", "*swamp murmur sounds*", "No, you're pimple)" };

    public CallToadCommand()
    {
        FillTemplates();
    }

    /// <summary>
    /// The user's message is posted first so the runner's reply appears after it in the chat.
    /// </summary>
    public async Task Execute(ICommandExecutionService serviceForCommands)
    {
        await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(ChatTalkingArgs.UserMessage, MessageReceiverContactType.Current);
        await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(GetAnswer());
    }

    /// <summary>
    /// additionalArguments is ignored; only the message text and language are kept, replacing any
    /// earlier ones.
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
    /// Random.Next excludes its upper bound, so five answers give an index from 0 to 4. Any
    /// language other than Russian falls through to an English reply.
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

    private void FillTemplates()
    {
        CommandTemplates = new List<CommandTemplate>();
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "жаб", "jab"}, 
            Language.Russian, CommandTemplateType.CharactersChain));
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "toad"}, 
            Language.English, CommandTemplateType.Word));
    }
}
