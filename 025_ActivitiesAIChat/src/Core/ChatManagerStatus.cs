namespace Activities.AIChat.Core
{
    /// <summary>
    /// Base leads to WaitFunctionResult when a function call is pending, then to
    /// CapturedFunctionResult once its result is captured, then back to Base.
    /// </summary>
    public enum ChatManagerStatus
    {
        /// <summary>
        /// The default status
        /// </summary>
        Base,

        /// <summary>
        /// Waiting for the response from a function
        /// </summary>
        WaitFunctionResult,

        /// <summary>
        /// The result captured and the next step consume this to complete the chat.
        /// </summary>
        CapturedFunctionResult,
    }
}
