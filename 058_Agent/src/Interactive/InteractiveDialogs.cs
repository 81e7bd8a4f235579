// App registers the agent's WPF dialogs for the interactive activities' MessageBox and InputBox
// (Activities.Interactive, in 060_VALVINOR) for the robots it runs.
namespace Interactive.WPF
{
    using VALVINOR.Core;

    /// <summary>The agent's WPF message box for interactive activities.</summary>
    public class MessageBox : IMessage<Activities.Interactive.MessageBox>
    {
    }

    /// <summary>The agent's WPF input box for interactive activities.</summary>
    public class InputBox : IMessage<Activities.Interactive.InputBox>
    {
    }
}
