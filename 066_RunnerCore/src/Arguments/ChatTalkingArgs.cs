/*
 * Holds a user's chat text and language, starting as empty text and English.
 */
using Runner.Core.Settings;

namespace Runner.Core.Arguments;

public class ChatTalkingArgs
{
    public string UserMessage { get; set; } = string.Empty;
    public Language Language { get; set; } = Language.English;
}
