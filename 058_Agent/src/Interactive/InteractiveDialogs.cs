// The interactive activities' dialogs (Activities.Interactive) belong to an activities package that is
// absent; App registers the agent's WPF implementations of them for the robots it runs.
namespace Activities.Interactive
{
    /// <summary>The message box an interactive activity shows.</summary>
    public class MessageBox
    {
    }

    /// <summary>The input box an interactive activity shows.</summary>
    public class InputBox
    {
    }
}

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
