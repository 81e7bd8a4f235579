using System.IO.Compression;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Runner.Controls.Parameters;
using Runner.Views.Parameters;
using System.Runtime.CompilerServices;
using System.Reactive.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Runner.ActivitiesCommunication;
using Runner.Core.Contacts.Paths;
using Robot.Core;
using Runner.Core.History.Files;
using System.Reactive.Linq;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Settings;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Core.ViewModels.Parameters;
using Splat;
using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;
using TaskStatus = Runner.Core.Statuses.TaskStatus;

// The Runner keeps its services in Splat's global locator and its folders in static paths.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Runner.Tests;

/// <summary>
/// More of the Runner's jobs through MainWindowViewModel as the App joins it: the contact list,
/// settings and the Runner contact's chat.
/// </summary>
public sealed class RunnerMoreJobsTests
{
    // The Runner's contact folders are fixed once per process; share RunnerJobsTests' data folder.
    static RunnerMoreJobsTests() => RuntimeHelpers.RunClassConstructor(typeof(RunnerJobsTests).TypeHandle);

    private static MainWindowViewModel StartRunner()
    {
        var runner = RunnerJobsTests.StartRunner();
        runner.SwitchSelectedContactInteraction.RegisterHandler(ctx => ctx.SetOutput(System.Reactive.Unit.Default));
        return runner;
    }

    private static Task WaitFor(Func<bool> condition, string what) => RunnerJobsTests.WaitFor(condition, what);

    /// <summary>
    /// The user picks the project in the file dialog ("+" / add local project).
    /// </summary>
    private static async Task<LocalTaskContactViewModel> AddProject(MainWindowViewModel runner, string name, Script main)
    {
        var path = RunnerJobsTests.WriteProject(name, main);
        using var handler = runner.ShowFileDialogInteraction.RegisterHandler(ctx => ctx.SetOutput(path));
        await runner.AddLocalProjectReactiveCommand.Execute();
        var task = runner.Contacts.OfType<LocalTaskContactViewModel>().Last(x => x.DisplayName!.StartsWith(name));
        await WaitFor(() => runner.ActiveChatViewModel?.ContactGuid == task.ContactGuid && runner.DefaultStartTaskArgs != null, "the task chat is active");
        return task;
    }

    private static async Task Run(MainWindowViewModel runner, LocalTaskContactViewModel task)
    {
        await runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!);
        await WaitFor(() => task.TaskStatus == TaskStatus.Complete, "the run completes");
    }

    // The contact list binds its selected item to SelectedContactViewModel, as the view does.
    private static void Select(MainWindowViewModel runner, ContactViewModel contact) =>
        typeof(MainWindowViewModel).GetProperty(nameof(MainWindowViewModel.SelectedContactViewModel))!.SetValue(runner, contact);

    private static async Task Started(MainWindowViewModel runner) =>
        await WaitFor(() => runner.ActiveChatViewModel != null, "the Runner contact is loaded");

    [Fact]
    public async Task ContactListSearchesAndSortsByPriority()
    {
        var runner = StartRunner();
        await Started(runner);
        var first = await AddProject(runner, "Alpha", new ScriptBuilder().WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "a").Build());
        var second = await AddProject(runner, "Beta", new ScriptBuilder().Sleep(1).Build());

        runner.ContactsSearchString = "bet";
        Assert.True(second.IsVisible);
        Assert.False(first.IsVisible);
        runner.ContactsSearchString = string.Empty;
        Assert.True(first.IsVisible);

        await Run(runner, second);

        Assert.IsType<RunnerContactViewModel>(runner.Contacts[0]);
        Assert.True(runner.Contacts.IndexOf(second) < runner.Contacts.IndexOf(first), "the last run task moves up");
    }

    [Fact]
    public async Task SettingsFromTheSettingsDialogAreKeptBetweenStarts()
    {
        var runner = StartRunner();
        await Started(runner);
        runner.ShowSettingsDialogInteraction.RegisterHandler(ctx => ctx.SetOutput(new AllSettingsWindowData
        {
            SettingsModel = new SettingsModel { Language = Language.Spanish, Theme = Theme.White, MessagesPortion = 20 },
            DisplayedData = ctx.Input.DisplayedData
        }));
        await runner.OpenSettingsReactiveCommand.Execute();

        var restarted = StartRunner();
        await Started(restarted);
        SettingsModel? shown = null;
        restarted.ShowSettingsDialogInteraction.RegisterHandler(ctx => { shown = ctx.Input.SettingsModel; ctx.SetOutput(null!); });
        await restarted.OpenSettingsReactiveCommand.Execute();

        Assert.Equal(Language.Spanish, shown!.Language);
        Assert.Equal(Theme.White, shown.Theme);
        Assert.Equal(20, shown.MessagesPortion);
    }

    [Fact]
    public async Task RunnerContactAnswersAKnownWord()
    {
        var runner = StartRunner();
        await Started(runner);
        Select(runner, runner.Contacts.OfType<RunnerContactViewModel>().Single());
        await WaitFor(() => runner.ActiveChatViewModel!.ContactGuid == runner.Contacts[0].ContactGuid, "the Runner chat is active");

        await runner.SendMessageToChatReactiveCommand.Execute("toad");

        var messages = runner.ActiveChatViewModel!.Messages;
        await WaitFor(() => messages.Count >= 2 && messages[^1].SenderType == MessageSenderType.Runner, "the Runner answers");
        Assert.Equal("toad", messages[^2].Message.FirstTextContent?.TextMessage);
    }
    /// <summary>
    /// Adding the project keeps its parameter (default: a C# expression) for the parameters
    /// window; the value changed there is saved and the next run uses it.
    /// </summary>
    [Fact]
    public async Task ChangedTaskParameterIsSavedAndTheRunUsesIt()
    {
        Locator.CurrentMutable.RegisterConstant<IParameterService>(new ParameterService());
        var runner = StartRunner();
        await Started(runner);
        var task = await AddProject(runner, "Greet", new ScriptBuilder().WithScriptParameter("who", typeof(string), "\"Bob\"")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"hi \" + who").Build());
        var window = new ParametersViewModel(Locator.Current.GetService<IParameterService>()!);
        await window.UpdateParametersAsync(task.Contact);
        var who = Assert.Single(window.Parameters);
        Assert.Equal("\"Bob\"", who.ValueJson);

        // The window's box is bound to ValueJson.
        who.ValueJson = "\"Ann\"";
        await window.SaveParametersCommand.Execute(window.Parameters);
        var reopened = new ParametersViewModel(Locator.Current.GetService<IParameterService>()!);
        await reopened.UpdateParametersAsync(task.Contact);
        Assert.Equal("\"Ann\"", Assert.Single(reopened.Parameters).ValueJson);
        await Run(runner, task);

        await WaitFor(() => Logged(runner, "hi Ann"), "the run logs the changed parameter");
    }

    internal static bool Logged(MainWindowViewModel runner, string text) => runner.ActiveChatViewModel!.Messages.Any(m =>
        m.Message is MessageWithHiddenContent h && h.Container.HiddenContent.Any(c => c.Data?.Trim() == text));

    /// <summary>
    /// A new project's parameters reach the robot by their names, without the parameters window
    /// opened, over the defaults its script was given since.
    /// </summary>
    [Fact]
    public async Task NewProjectsParametersReachTheRobotByName()
    {
        Locator.CurrentMutable.RegisterConstant<IParameterService>(new ParameterService());
        var runner = StartRunner();
        await Started(runner);
        Script Greeting(string who, int times) => new ScriptBuilder().WithScriptParameter("who", typeof(string), who).WithScriptParameter("times", typeof(int), times)
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"who=\" + who + \" times=\" + times").Build();
        var task = await AddProject(runner, "Named", Greeting("\"Mila\"", 3));
        RobotProject.Save(Greeting("\"Zoe\"", 2), Path.GetDirectoryName(task.Contact.ProjectFilename)!, "Named");

        await Run(runner, task);

        await WaitFor(() => Logged(runner, "who=Mila times=3"), "the run logs the project's parameters");
    }

    /// <summary>The platform's file picker: it gives the picked file (a stand-in for the storage provider and the file).</summary>
    public class PickedFile : DispatchProxy
    {
        public static string Path = "";

        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            nameof(IStorageProviderFactory.CreateProvider) => Create<IStorageProvider, PickedFile>(),
            nameof(IStorageProvider.OpenFilePickerAsync) => Task.FromResult<IReadOnlyList<IStorageFile>>(new[] { Create<IStorageFile, PickedFile>() }),
            "get_Path" => new Uri(Path),
            _ => throw new NotSupportedException(method.Name),
        };
    }

    /// <summary>
    /// The parameters window's path row opens the file picker for a file parameter as a new project
    /// gives it; the picked path, saved by the window's Save button, reaches the robot.
    /// </summary>
    [Fact]
    public async Task PickedFileParameterReachesTheRobot()
    {
        Locator.CurrentMutable.RegisterConstant<IParameterService>(new ParameterService());
        var runner = StartRunner();
        await Started(runner);
        var task = await AddProject(runner, "Reader", new ScriptBuilder().WithScriptParameter("inFile", typeof(FilePath), "\"/none.txt\"")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"in=\" + inFile").Build());
        var parameters = new ParametersViewModel(Locator.Current.GetService<IParameterService>()!);
        await parameters.UpdateParametersAsync(task.Contact);
        PickedFile.Path = Path.Combine(Directory.CreateTempSubdirectory("runner-picked").FullName, "in.txt");
        Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());
        using (var session = HeadlessUnitTestSession.StartNew(typeof(ContactSearchTests.HeadlessApp)))
            await session.Dispatch(() =>
            {
                // Windows take their storage provider from Avalonia's locator (public at run time, not in its reference assembly).
                ((dynamic)typeof(AvaloniaLocator).GetProperty("CurrentMutable")!.GetValue(null)!).Bind<IStorageProviderFactory>()
                    .ToConstant(DispatchProxy.Create<IStorageProviderFactory, PickedFile>());
                var window = new ParametersWindow { ViewModel = parameters };
                window.Show();
                Dispatcher.UIThread.RunJobs();
                ContactSearchTests.Click(window, window.GetVisualDescendants().OfType<PathParameterItem>().Single().FindControl<Button>("selectButton")!);
                // Save saves on the press and closes the window, so no release follows.
                var save = window.FindControl<Button>("SaveButton")!;
                window.MouseDown(save.TranslatePoint(new Point(5, 5), window)!.Value, MouseButton.Left);
                return 0;
            }, CancellationToken.None);

        await Run(runner, task);

        await WaitFor(() => Logged(runner, "in=" + PickedFile.Path), "the run logs the picked file");
    }

    /// <summary>
    /// A task started from its own chat finishes while the Runner contact is selected, then runs
    /// again by a command typed in the Runner's chat: the list reorders around the selection and
    /// the command is echoed as typed.
    /// </summary>
    [Fact]
    public async Task TaskFinishesAndRunsByATypedCommandWhileTheRunnerContactIsSelected()
    {
        var runner = StartRunner();
        await Started(runner);
        var errors = new List<Exception>();
        runner.MoveContactWithPriorityReactiveCommand.ThrownExceptions.Subscribe(errors.Add);
        var task = await AddProject(runner, "Napper", new ScriptBuilder().Sleep(1).Build());
        var run = runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!).ToTask();
        await WaitFor(() => task.TaskStatus == TaskStatus.Running, "the robot runs");
        Select(runner, runner.Contacts[0]);
        await run.WaitAsync(TimeSpan.FromSeconds(60));
        await WaitFor(() => task.TaskStatus == TaskStatus.Complete, "the run completes");

        await runner.SendMessageToChatReactiveCommand.Execute(runner.ChatMessage = "run Napper");
        await WaitFor(() => task.TaskStatus == TaskStatus.Complete && task.Contact.Launches.Count == 2, "the typed command runs the task");

        Assert.Empty(errors);
        Assert.IsType<RunnerContactViewModel>(runner.SelectedContactViewModel);
        Assert.Contains(runner.ActiveChatViewModel!.Messages, m => m.Message.FirstTextContent?.TextMessage == "→ run Napper");
    }

    /// <summary>A script whose step throws ends its launch as failed, with the error in the chat.</summary>
    [Fact]
    public async Task RunWhoseStepThrowsEndsFailed()
    {
        var runner = StartRunner();
        await Started(runner);
        var task = await AddProject(runner, "Faulty", new ScriptBuilder()
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "((string)null).Length.ToString()").Build());

        await runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!);

        await WaitFor(() => task.TaskStatus == TaskStatus.Failed, "the run fails");
        Assert.Equal(TaskStatus.Failed, task.Contact.Launches.Last().Status);
        Assert.Contains(runner.ActiveChatViewModel!.Messages, m => m.Message.AllContent.Any(c => c.Data?.Contains("Object reference not set") == true));
    }

    /// <summary>
    /// A chat-bot assembly in the CustomContacts folder is a contact at the next start; its greeting
    /// arrives while the Runner contact is selected, so its unread count rises.
    /// </summary>
    [Fact]
    public async Task CustomContactLoadsFromTheFolderAndItsGreetingCountsAsUnread()
    {
        var folder = Path.Combine(PathBuilder.DefalutContactsFolderPath, "CustomContacts");
        var dll = Path.Combine(folder, "EchoContact.dll");
        Directory.CreateDirectory(folder);
        var echoSource = CSharpSyntaxTree.ParseText("""
            using Runner.Core.Contacts.Custom;
            public class Echo : CustomContact
            {
                public override void Init()
                {
                    Guid = new System.Guid("0c5e7a1e-0000-4000-8000-000000000001");
                    DisplayStyle = new Runner.Core.Contacts.Visual.DisplayStyle { DisplayName = "Echo", IconLetters = "E" };
                    HelloMessages = new() { "hello from echo" };
                }
                public override System.Threading.Tasks.Task Execute(CustomContactInputData data) => System.Threading.Tasks.Task.CompletedTask;
            }
            """);
        var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")!).Split(Path.PathSeparator).Select(x => MetadataReference.CreateFromFile(x));
        Assert.True(CSharpCompilation.Create("EchoContact", new[] { echoSource }, references,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)).Emit(dll).Success);
        // The assembly stays: robots compile their expressions against every loaded assembly.
        var runner = StartRunner();
        await Started(runner);

        var echo = Assert.Single(runner.Contacts.OfType<CustomContactViewModel>(), x => x.DisplayName == "Echo");
        await WaitFor(() => echo.UnreadMessagesCount == 1, "the greeting counts as unread");
        Assert.IsType<RunnerContactViewModel>(runner.SelectedContactViewModel);
    }

    /// <summary>
    /// A running robot's MessageBox, posted through the run's bridge as an interactive activity
    /// posts it, shows in the task chat; the message-box button answers it.
    /// </summary>
    [Fact]
    public async Task RunningRobotsMessageBoxReachesTheChatAndItsButtonAnswers()
    {
        var runner = StartRunner();
        await Started(runner);
        var task = await AddProject(runner, "Notify", new ScriptBuilder().Sleep(2).Build());

        var run = runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!).ToTask();
        await WaitFor(() => task.TaskStatus == TaskStatus.Running && CommunicatorActivityServerFactory.GetServer() != null, "the robot runs");
        var answer = CommunicatorActivityServerFactory.GetServer()!.AskAsync(
            new CommunicatorMessage { TypeMessage = "MessageBox", Title = "Note", Text = "Robot says hi", Timeout = 30 });
        // Read in the wait, which tries again when the robot adds to the chat meanwhile.
        await WaitFor(() => runner.IsVisibleMessageBoxButtonProperty && task.TaskStatus == TaskStatus.Waiting
            && runner.ActiveChatViewModel!.Messages.Any(m => m.Message.AllContent.Any(c => c.Data == "Robot says hi")), "the message and its button show");

        await runner.MessageBoxReactiveCommand.Execute();

        Assert.Equal(CommunicatorMessage.DefaultMessage.TypeMessage, (await answer).TypeMessage);
        await run.WaitAsync(TimeSpan.FromSeconds(60));
        await WaitFor(() => task.TaskStatus == TaskStatus.Complete, "the run completes");
    }

    /// <summary>
    /// A run stopped from the commands panel ends cancelled and the task can run again; that run
    /// stops by a chat word the code knows.
    /// </summary>
    [Fact]
    public async Task RunStopsFromThePanelAndByAChatWord()
    {
        var runner = StartRunner();
        await Started(runner);
        var task = await AddProject(runner, "Lengthy", new ScriptBuilder()
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "working").Sleep(30).Build());
        int Working() => runner.ActiveChatViewModel!.Messages.Count(m => m.Message is MessageWithHiddenContent h
            && h.Container.HiddenContent.Any(c => c.Data?.Trim() == "working"));

        for (var run = 1; run <= 2; run++)
        {
            Assert.True(task.CanStartTask);
            var running = runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!).ToTask();
            await WaitFor(() => Working() == run, "the robot runs");
            if (run == 1)
                await runner.StopTaskReactiveCommand.Execute(runner.DefaultStopTaskArgs!);
            else
                await runner.SendMessageToChatReactiveCommand.Execute(runner.ChatMessage = "стоп");
            await running;
            await WaitFor(() => task.TaskStatus == TaskStatus.Canceled, "the run is stopped");
        }
    }

    /// <summary>
    /// The task's context menu: edit (renamed in the edit dialog), open its history folder, clear
    /// its history, remove it.
    /// </summary>
    [Fact]
    public async Task TaskIsEditedItsFolderOpenedItsHistoryClearedAndItIsRemoved()
    {
        var runner = StartRunner();
        await Started(runner);
        var task = await AddProject(runner, "Menu", new ScriptBuilder().WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "m").Build());
        await Run(runner, task);
        var oldFolder = task.Contact.Paths.ContactPath;
        runner.EditLocalTaskContactInteraction.RegisterHandler(async ctx =>
        {
            var dialog = new EditLocalTaskContactViewModel(ctx.Input, runner.Contacts.Select(x => x.DisplayName!).ToList(), null) { DisplayName = "Renamed" };
            dialog.CloseWindow.RegisterHandler(c => c.SetOutput(System.Reactive.Unit.Default));
            await dialog.ApplyChangesCommand.Execute();
            ctx.SetOutput(dialog.Contact);
        });
        runner.ShowMessageBoxInteraction.RegisterHandler(ctx => ctx.SetOutput(Runner.Core.Util.DialogResult.Yes));

        await task.EditContactCommand.Execute();
        Assert.Equal("Renamed", task.DisplayName);
        Assert.False(Directory.Exists(oldFolder));
        Assert.Equal(TaskStatus.Ready, task.TaskStatus);

        // A stand-in xdg-open on the PATH records the folder it is asked to open.
        var bin = Directory.CreateTempSubdirectory("runner-bin").FullName;
        var opener = Path.Combine(bin, "xdg-open");
        File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" > \"$0.arg\"\n");
        File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            await task.OpenHistoryFolderCommand.Execute();
            await WaitFor(() => File.Exists(opener + ".arg"), "the folder is opened");
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
        Assert.Equal(task.Contact.Paths.HistoryFolder, File.ReadAllText(opener + ".arg").Trim());

        await task.ClearContactHistoryCommand.Execute();
        Assert.Single(runner.ActiveChatViewModel!.Messages);
        Assert.Empty(await new HistoryInFiles().LoadMessageHistoryAsync(task.Contact));

        await task.RemoveContactCommand.Execute();
        Assert.DoesNotContain(task, runner.Contacts);
        Assert.False(Directory.Exists(task.Contact.Paths.ContactPath));
    }

    /// <summary>
    /// The settings window: the licence line shows no licence (QLicense's stand-in validates none
    /// and no Master lends one), and the diagnostics archive is saved where the user picks.
    /// </summary>
    [Fact]
    public async Task SettingsWindowShowsNoLicenceAndSavesTheDiagnosticsArchive()
    {
        var runner = StartRunner();
        await Started(runner);
        SettingsViewModel window = null!;
        runner.ShowSettingsDialogInteraction.RegisterHandler(ctx => { window = new SettingsViewModel(ctx.Input); ctx.SetOutput(null!); });
        await runner.OpenSettingsReactiveCommand.Execute();
        Assert.False(window.HaveLicense);

        var archive = Path.Combine(Directory.CreateTempSubdirectory("runner-diagnostics").FullName, "diagnostics.zip");
        window.ShowSaveFileDialogInteraction.RegisterHandler(ctx => ctx.SetOutput(archive));
        await window.UnloadLogsCommand.Execute();

        using var zip = ZipFile.OpenRead(archive);
        Assert.Contains(zip.Entries, e => e.FullName == "Process.log" && e.Length > 0);
    }

    /// <summary>
    /// Text in the settings window's messages count that is no number, or a number past int,
    /// gives the bounded count the view model names instead of throwing.
    /// </summary>
    [Theory]
    [InlineData("abc", 20)]
    [InlineData("99999999999", 200)]
    public void MessagesCountThatIsNoNumberOrTooLargeGivesItsBound(string typed, int count)
    {
        var window = new SettingsViewModel { MessagesPortion = typed };

        Assert.Equal(count, window.GetModel.MessagesPortion);
    }

    /// <summary>
    /// A settings file left empty or holding a JSON null reads as the default settings.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("null")]
    public async Task EmptyOrNullSettingsFileReadsAsDefaultSettings(string stored)
    {
        var path = Path.Combine(PathBuilder.DefalutRunnerFolderPath, "RunnerSettings.json");
        var kept = File.Exists(path) ? await File.ReadAllTextAsync(path) : null;
        Directory.CreateDirectory(PathBuilder.DefalutRunnerFolderPath);
        await File.WriteAllTextAsync(path, stored);
        try
        {
            var settings = await new Settings().ReadSettingsAsync();

            Assert.Equal(new SettingsModel().MessagesPortion, settings?.MessagesPortion);
        }
        finally
        {
            if (kept is null) File.Delete(path); else await File.WriteAllTextAsync(path, kept);
        }
    }
}
