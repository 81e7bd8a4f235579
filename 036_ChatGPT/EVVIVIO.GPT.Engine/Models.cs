namespace EVVIVIO.GPT.Engine.Core.Models.Chat
{
    /// <summary>One message of a chat history; Role is one of the role constants.</summary>
    public class ChatMessage
    {
        public const string SystemRole = "system";
        public const string UserRole = "user";
        public const string AssistantRole = "assistant";

        public ChatMessage(string role, string content)
        {
            Role = role;
            Content = content;
        }

        public string Role { get; }

        public string Content { get; }

        public static ChatMessage CreateSystemMessage(string content) => new(SystemRole, content);

        public static ChatMessage CreateUserMessage(string content) => new(UserRole, content);

        public static ChatMessage CreateAssistantMessage(string content) => new(AssistantRole, content);
    }
}

namespace EVVIVIO.GPT.Engine.Core.Models.Functions
{
    /// <summary>A function the model may choose to call; ScriptPath is the script that implements it.</summary>
    public class Function
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public List<FunctionArgument> Arguments { get; set; } = new();

        public string ScriptPath { get; set; }
    }

    public class FunctionArgument
    {
        public string Name { get; set; }

        /// <summary>The .NET type name of the argument (e.g. System.String).</summary>
        public string Type { get; set; }

        public string Description { get; set; }

        public bool IsRequired { get; set; }
    }

    /// <summary>The function the model chose, by name, with its arguments as text.</summary>
    public class SelectedFunction
    {
        public string Function { get; set; }

        public Dictionary<string, string> Arguments { get; set; } = new();
    }
}
