/*
 * Contract for a chat command whose arguments are user text and a Language. It exposes them as
 * ChatTalkingArgs and creates them from text, a language and extra arguments.
 */
using System.Collections.Generic;
using Runner.Core.Arguments;
using Runner.Core.Settings;

namespace Runner.Core.Models.ChatCommands.ActionCommand;

public interface IChatTalkingCommand : IChatCommand
{
    ChatTalkingArgs ChatTalkingArgs { get; }
    void CreateArgs(string userMessage, Language language, List<object> additionalArguments);
}
