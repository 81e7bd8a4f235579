using System.Reactive.Linq;
using Robot.Core;
using System.Reactive.Threading.Tasks;
using Runner.ActivitiesCommunication;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Tasks;
using Runner.Core.History.Files;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Settings;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts.Tasks;
using Splat;
using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using Xunit;

namespace Runner.Tests;

/// <summary>
/// The Runner's jobs driven through MainWindowViewModel and the services it is built with, as the
/// Runner's App registers them; LocalApplicationData points at a temporary folder.
/// </summary>
public sealed class RunnerJobsTests
{
    private static readonly string AppData;

    // A static constructor (not a field initializer) so the variable is set before any test runs.
    static RunnerJobsTests()
    {
        AppData = Directory.CreateTempSubdirectory("runner-appdata").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", AppData);
    }

    /// <summary>
    /// A new view model on the same folders, as after a restart of the Runner.
    /// </summary>
    internal static MainWindowViewModel StartRunner()
    {
        var robot = new RobotCoreExecutor();
        var connections = new RunnerConnectionsService();
        var contactService = new ContactService();
        var historyService = new HistoryInFiles();
        var unread = new UnreadMessageService();
        var resolver = Locator.CurrentMutable;
        resolver.RegisterConstant<IContactService>(contactService);
        resolver.RegisterConstant<IHistoryService>(historyService);
        resolver.RegisterConstant<IUnreadMessageService>(unread);
        resolver.RegisterConstant<IRunnerConnectionsService>(connections);
        resolver.RegisterConstant<ISystemMessagesService>(new SystemMessagesService());
        resolver.RegisterConstant<ILicenseService>(new LicenseService(robot, connections));
        var viewModel = new MainWindowViewModel(contactService, historyService, robot, new RobotLaunchService(),
            new Settings(), new CommandExecutionService(), unread);
        viewModel.Activator.Activate();
        return viewModel;
    }

    internal static async Task WaitFor(Func<bool> condition, string what)
    {
        for (var i = 0; i < 300; i++)
        {
            // The robot's messages come into the chat on its own thread while the condition reads them.
            try
            {
                if (condition())
                    return;
            }
            catch (InvalidOperationException)
            {
            }

            await Task.Delay(50);
        }

        Assert.True(condition(), what);
    }

    internal static string WriteProject(string name, Script main) =>
        RobotProject.Save(main, Directory.CreateTempSubdirectory("runner-project").FullName, name);

    /// <summary>
    /// Starts the Runner and adds the project as the user does ("+" / add local project); the new
    /// task contact is selected and its chat active.
    /// </summary>
    internal static async Task<(MainWindowViewModel Runner, LocalTaskContactViewModel Task)> StartWithProject(string name, Script main)
    {
        var projectPath = WriteProject(name, main);
        var runner = StartRunner();
        runner.SwitchSelectedContactInteraction.RegisterHandler(ctx => ctx.SetOutput(System.Reactive.Unit.Default));
        runner.ShowFileDialogInteraction.RegisterHandler(ctx => ctx.SetOutput(projectPath));
        await WaitFor(() => runner.ActiveChatViewModel != null, "the Runner contact is loaded and its chat active");

        await runner.AddLocalProjectReactiveCommand.Execute();
        var task = Assert.Single(runner.Contacts.OfType<LocalTaskContactViewModel>(), x => x.DisplayName == name);
        await WaitFor(() => runner.ActiveChatViewModel?.ContactGuid == task.ContactGuid && runner.DefaultStartTaskArgs != null, "the task chat is active");
        return (runner, task);
    }

    [Fact]
    public async Task LocalProjectRunsWithItsLogInTheChatAndSettingsAndHistoryOutliveARestart()
    {
        var (runner, task) = await StartWithProject("Hello", new ScriptBuilder()
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "hello from the robot").Build());

        await runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!);
        await WaitFor(() => task.TaskStatus == Runner.Core.Statuses.TaskStatus.Complete, "the run completes");
        await WaitFor(() => runner.ActiveChatViewModel!.Messages.Any(m => m.Message is MessageWithHiddenContent h
            && h.Container.HiddenContent.Any(c => c.Data == "hello from the robot")), "the robot's log line is in the chat");

        var settings = await runner.Settings.ReadSettingsAsync();
        settings.MessagesPortion = 30;
        await runner.Settings.WriteSettingsAsync(settings);

        var restarted = StartRunner();
        await WaitFor(() => restarted.Contacts.Any(x => x.ContactGuid == task.ContactGuid), "the task contact is loaded again");
        Assert.Equal(30, (await restarted.Settings.ReadSettingsAsync()).MessagesPortion);
        var historyService = new HistoryInFiles { MessagesPortion = 30 };
        var restartedTask = restarted.Contacts.Single(x => x.ContactGuid == task.ContactGuid);
        var history = await historyService.LoadMessageHistoryAsync(restartedTask.Contact);
        var logsMessage = Assert.Single(history.OfType<MessageWithHiddenContent>());
        var logs = await historyService.LoadRobotLaunchLogsAsync(logsMessage.LaunchId, logsMessage.DateTime, (ITaskContact)restartedTask.Contact);
        Assert.Contains(logs, c => c.Data.Trim() == "hello from the robot");
        Assert.StartsWith(AppData, PathBuilder.DefalutContactsFolderPath);
    }

    /// <summary>
    /// A running robot asks through the run's bridge (as an InputBox activity does); the question
    /// shows in the task chat, the task waits, and the user's chat reply is the answer.
    /// </summary>
    [Fact]
    public async Task RunningRobotsInputBoxIsAnsweredFromTheChat()
    {
        var (runner, task) = await StartWithProject("Ask", new ScriptBuilder().Sleep(2).Build());

        var run = runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!).ToTask();
        await WaitFor(() => task.TaskStatus == Runner.Core.Statuses.TaskStatus.Running && CommunicatorActivityServerFactory.GetServer() != null, "the robot runs");
        var answer = CommunicatorActivityServerFactory.GetServer()!.AskAsync(
            new CommunicatorMessage { TypeMessage = "InputBox", Title = "Name", Text = "Who runs me?" });
        await WaitFor(() => task.TaskStatus == Runner.Core.Statuses.TaskStatus.Waiting && runner.IsChatVisibleProperty, "the task waits for the answer");

        await runner.SendMessageToChatReactiveCommand.Execute("Ann");

        Assert.Equal("Ann", (await answer).Text);
        Assert.Equal(Runner.Core.Statuses.TaskStatus.Running, task.TaskStatus);
        await run;
        await WaitFor(() => task.TaskStatus == Runner.Core.Statuses.TaskStatus.Complete, "the run completes");
        Assert.Contains(runner.ActiveChatViewModel!.Messages, m => m.Message.AllContent.Any(c => c.Data == "Ann"));
    }

    /// <summary>
    /// A task started by typing in its chat runs on its own: sending the command returns while the
    /// robot still runs, so the chat stays free for the run's questions.
    /// </summary>
    [Fact]
    public async Task TaskStartedFromItsChatLeavesTheChatFree()
    {
        var (runner, task) = await StartWithProject("Typed", new ScriptBuilder().Sleep(2).Build());

        await runner.SendMessageToChatReactiveCommand.Execute("start");

        Assert.NotEqual(Runner.Core.Statuses.TaskStatus.Complete, task.TaskStatus);
        await WaitFor(() => task.TaskStatus == Runner.Core.Statuses.TaskStatus.Complete, "the run completes");
    }
}
