namespace Runner.Core.ViewModels
{
    /// <summary>
    /// The messages the user sent in the current chat, for up/down recall in the input box; the
    /// window drops it (sets it to null) when the input loses focus.
    /// </summary>
    public class ChatUserMessagesCache
    {
    }
}
