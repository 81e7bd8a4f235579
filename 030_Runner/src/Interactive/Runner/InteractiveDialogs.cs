using Runner.ActivitiesCommunication;
using VALVINOR.Core;

namespace Interactive.Runner;

/// <summary>The Runner's message box for interactive activities: asked in the task's chat, answered by its button or the timeout.</summary>
public class MessageBox : IMessage<Activities.Interactive.MessageBox>
{
    public void Show(Activities.Interactive.MessageBox messageBox) =>
        CommunicatorActivityServerFactory.GetServer().AskAsync(new CommunicatorMessage
        {
            TypeMessage = "MessageBox", Title = messageBox.Title, Text = messageBox.Text, Timeout = messageBox.Timeout
        }).Wait(messageBox.CancellationToken);
}

/// <summary>The Runner's input box for interactive activities: asked in the task's chat, answered with the answer command.</summary>
public class InputBox : IMessage<Activities.Interactive.InputBox>
{
    public void Show(Activities.Interactive.InputBox inputBox)
    {
        var answer = CommunicatorActivityServerFactory.GetServer().AskAsync(new CommunicatorMessage
        {
            TypeMessage = "InputBox", Title = inputBox.Title, Text = inputBox.Text, Timeout = inputBox.Timeout,
            IsSelectFile = inputBox.IsSelectFile
        });
        answer.Wait(inputBox.CancellationToken);
        inputBox.Answer = answer.Result.Text;
    }
}
