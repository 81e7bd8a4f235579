using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Activities.Interactive;
using Splat;
using VALVINOR;
using VALVINOR.Core;
using Xunit;
using static Runner.Tests.RunnerJobsTests;
using TaskStatus = Runner.Core.Statuses.TaskStatus;

namespace Runner.Tests;

/// <summary>
/// A robot's interactive activities in the Runner: the Runner's dialogs registered as its App registers them.
/// </summary>
public sealed class InteractiveTests
{
    /// <summary>
    /// A project asks a name with an input box, then greets with a message box: the question waits in the task
    /// chat, the text typed there is the input box's answer, and the message box's button lets the robot finish.
    /// </summary>
    [Fact]
    public async Task RobotsInputBoxAnswerFromTheChatReachesTheScript()
    {
        Locator.CurrentMutable.RegisterLazySingleton(() => new Interactive.Runner.MessageBox(), typeof(IMessage<MessageBox>));
        Locator.CurrentMutable.RegisterLazySingleton(() => new Interactive.Runner.InputBox(), typeof(IMessage<InputBox>));
        var (runner, task) = await StartWithProject("Interview", new ScriptBuilder().WithScriptVariables("name", typeof(string))
            .WithStep<InputBox>().WithPropertyValue(nameof(InputBox.Title), "Name").WithPropertyValue(nameof(InputBox.Text), "Who runs me?")
                .WithPropertyExpression(nameof(InputBox.Answer), "name")
            .WithStep<MessageBox>().WithPropertyExpression(nameof(MessageBox.Text), "\"Hello, \" + name").WithPropertyValue(nameof(MessageBox.Timeout), 30)
            .Build());

        var run = runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!).ToTask();
        await WaitFor(() => task.TaskStatus == TaskStatus.Waiting && runner.IsChatVisibleProperty
            && runner.ActiveChatViewModel!.Messages.Any(m => m.Message.AllContent.Any(c => c.Data == "Who runs me?")), "the input box waits in the chat");

        await runner.SendMessageToChatReactiveCommand.Execute("Ann");

        await WaitFor(() => runner.IsVisibleMessageBoxButtonProperty && task.TaskStatus == TaskStatus.Waiting
            && runner.ActiveChatViewModel!.Messages.Any(m => m.Message.AllContent.Any(c => c.Data == "Hello, Ann")), "the message box waits for its button");
        await runner.MessageBoxReactiveCommand.Execute();
        await run;
        await WaitFor(() => task.TaskStatus == TaskStatus.Complete, "the run completes");
    }
}
