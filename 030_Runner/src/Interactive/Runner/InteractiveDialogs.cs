using VALVINOR.Core;

namespace Interactive.Runner;

/// <summary>The Runner's message box for interactive activities.</summary>
public class MessageBox : IMessage<Activities.Interactive.MessageBox>
{
}

/// <summary>The Runner's input box for interactive activities.</summary>
public class InputBox : IMessage<Activities.Interactive.InputBox>
{
}
