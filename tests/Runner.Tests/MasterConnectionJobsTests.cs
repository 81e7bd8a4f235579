using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Robot.Core;
using Runner.Core.Builders;
using Runner.Core.Contacts.Connections;
using Runner.Core.Models.Messages;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.Statuses;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Views;
using Splat;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using NuGet.Packaging;
using NuGet.Versioning;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALVINOR;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;
using TaskStatus = Runner.Core.Statuses.TaskStatus;

namespace Runner.Tests;

/// <summary>
/// The Runner's Master jobs against the orchestrator stand-in on a loopback port, driven through
/// MainWindowViewModel and its dialogs' view models.
/// </summary>
public sealed class MasterConnectionJobsTests : IAsyncLifetime
{
    private const string Password = "Pa55-word";
    private WebApplication _master = null!;
    private string _address = null!;

    // The Runner's folders are static paths: this class uses the temporary data folder RunnerJobsTests sets.
    static MasterConnectionJobsTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RunnerJobsTests).TypeHandle);

    public async Task InitializeAsync()
    {
        _master = MasterStandIn.StandInServer.Build(new[] { "--urls=http://127.0.0.1:0", "--Password=" + Password });
        await _master.StartAsync();
        _address = _master.Urls.First() + "/";
    }

    public async Task DisposeAsync() => await _master.DisposeAsync();

    private static MainWindowViewModel StartRunner() => RunnerJobsTests.StartRunner();

    private static Task WaitFor(Func<bool> condition, string what) => RunnerJobsTests.WaitFor(condition, what);

    /// <summary>A click in the contact list: the view's two-way binding sets the (privately set) selection.</summary>
    private static void Select(MainWindowViewModel runner, object contact) =>
        typeof(MainWindowViewModel).GetProperty(nameof(MainWindowViewModel.SelectedContactViewModel))!.SetValue(runner, contact);

    private static bool ChatHas(MainWindowViewModel runner, string text) => runner.ActiveChatViewModel!.Messages
        .Any(m => m.Message.AllContent.Any(c => c.Data?.Contains(text) == true));

    /// <summary>
    /// Adds a connection through the connection dialog's view model (its test reads the version)
    /// and selects it, as the "+" / add Master connection button does.
    /// </summary>
    private static async Task<(MasterConnectionContactViewModel Connection, EditMasterConnectionViewModel Dialog)> AddConnection(
        MainWindowViewModel runner, string name, string address, string password)
    {
        EditMasterConnectionViewModel dialog = null!;
        using var _ = runner.ShowMasterConnectionWindowInteraction.RegisterHandler(async ctx =>
        {
            // The window hands the interaction's input (null: a new connection) to the dialog.
            dialog = new EditMasterConnectionViewModel(ctx.Input, null)
                { DisplayName = name, Address = address, Login = "admin", Password = password };
            dialog.CloseWindow.RegisterHandler(c => c.SetOutput(System.Reactive.Unit.Default));
            await dialog.ConnectionTestCommand.Execute();
            await dialog.ApplyChangesCommand.Execute();
            ctx.SetOutput(dialog.Contact);
        });
        await runner.AddEvvivioMasterConnectionReactiveCommand.Execute();
        var connection = Assert.Single(runner.Contacts.OfType<MasterConnectionContactViewModel>(), x => x.DisplayName == name);
        await WaitFor(() => runner.ActiveChatViewModel?.ContactGuid == connection.ContactGuid && runner.DefaultConnectArgs?.TargetContactGuid == connection.ContactGuid,
            "the connection chat is active");
        return (connection, dialog);
    }

    [Fact]
    public async Task ConnectionIsAddedConnectedListsDownloadsAndStartsTasksThenDisconnects()
    {
        var runner = StartRunner();
        runner.SwitchSelectedContactInteraction.RegisterHandler(ctx => ctx.SetOutput(System.Reactive.Unit.Default));
        await WaitFor(() => runner.ActiveChatViewModel != null, "the Runner contact is loaded");
        var (connection, dialog) = await AddConnection(runner, "Stand-in", _address, Password);
        Assert.True(dialog.IsSuccessfulConnection && dialog.IsMasterVersionOk, dialog.ConnectionTestText);
        Assert.Equal(MasterStandIn.StandInServer.Version, dialog.MasterVersionText);
        var stored = await File.ReadAllTextAsync(connection.Contact.Paths.ContactSettingsFilename);
        Assert.DoesNotContain(Password, stored);

        await runner.ConnectReactiveCommand.Execute(runner.DefaultConnectArgs!);
        await WaitFor(() => connection.Contact.Status == ConnectionStatus.Connected, "the Runner is connected");
        await WaitFor(() => ChatHas(runner, ChatMessageBuilder.Connected("Stand-in")), "the chat says connected");

        // The projects window: the stand-in's project is listed and its active version downloaded into a new task.
        using (runner.ShowMasterProjectsInteraction.RegisterHandler(async ctx =>
               {
                   await WaitFor(() => ctx.Input.ProjectsInfoListOutput.Count > 0, "the projects are listed");
                   await ctx.Input.ProjectsInfoListOutput[0].ReloadProjectCommand.Execute();
                   await WaitFor(() => ctx.Input.MasterProjectsFinalInfo.Any(x => x.Edited), "the project is downloaded");
                   ctx.SetOutput(ctx.Input);
               }))
            await runner.OpenEvvivioMasterProjectsWindowReactiveCommand.Execute();
        await WaitFor(() => runner.Contacts.OfType<MasterTaskContactViewModel>().Any(x => x.Contact.MasterConnectionGuid == connection.ContactGuid
            && File.Exists(x.Contact.ProjectFilename)), "the downloaded project is a task contact of this connection");

        Select(runner, connection);
        await WaitFor(() => runner.DefaultLoadTasksArgs?.TargetContactGuid == connection.ContactGuid, "load-tasks args follow the connection");
        await runner.LoadTasksReactiveCommand.Execute(runner.DefaultLoadTasksArgs!);
        await WaitFor(() => runner.Contacts.OfType<MasterTaskImpactContactViewModel>().Any(x => x.Contact.MasterConnectionGuid == connection.ContactGuid), "the Master's task is a contact");
        var impact = Assert.Single(runner.Contacts.OfType<MasterTaskImpactContactViewModel>(), x => x.Contact.MasterConnectionGuid == connection.ContactGuid);
        Select(runner, impact);
        await WaitFor(() => runner.DefaultStartTaskImpactArgs?.TargetContactGuid == impact.ContactGuid, "start args follow the task");
        await runner.StartTaskImpactReactiveCommand.Execute(runner.DefaultStartTaskImpactArgs!);
        var masterTask = Assert.Single(_master.Services.GetRequiredService<MasterStandIn.Store>().Tasks.Values);
        await WaitFor(() => masterTask.Running, "the Master task is started");

        // Renamed in their edit dialogs: the downloaded project moves with its task's folder, the
        // tasks of the connection show its new name, the list shows the task's new name.
        var downloaded = runner.Contacts.OfType<MasterTaskContactViewModel>().Single(x => x.Contact.MasterConnectionGuid == connection.ContactGuid);
        runner.EditMasterTaskContactInteraction.RegisterHandler(ctx => Rename(new EditMasterTaskContactViewModel(ctx.Input, null, null), "Task renamed", ctx));
        runner.EditMasterConnectionContactInteraction.RegisterHandler(ctx => Rename(new EditMasterConnectionViewModel(ctx.Input, null), "Master renamed", ctx));
        runner.EditMasterTaskImpactContactInteraction.RegisterHandler(ctx => Rename(new EditMasterTaskImpactContactViewModel(ctx.Input, null), "Impact renamed", ctx));
        await impact.EditContactCommand.Execute();
        Select(runner, downloaded);
        await WaitFor(() => runner.ActiveChatViewModel?.ContactGuid == downloaded.ContactGuid, "the task chat is active");
        await downloaded.EditContactCommand.Execute();
        await connection.EditContactCommand.Execute();
        Assert.Equal("Impact renamed", impact.DisplayName);
        Assert.True(File.Exists(downloaded.Contact.ProjectFilename));
        Assert.Equal(TaskStatus.Ready, downloaded.TaskStatus);
        Assert.Equal("Master renamed", downloaded.Contact.StoredMasterConnectionName);

        Select(runner, connection);
        await WaitFor(() => runner.DefaultDisconnectArgs?.TargetContactGuid == connection.ContactGuid, "disconnect args follow the connection");
        await runner.DisconnectReactiveCommand.Execute(runner.DefaultDisconnectArgs!);
        await WaitFor(() => connection.Contact.Status != ConnectionStatus.Connected, "the Runner is disconnected");
    }

    /// <summary>A newer Master version of a downloaded project, downloaded from the projects window, updates its task.</summary>
    [Fact]
    public async Task NewerVersionOfADownloadedProjectUpdatesItsTaskInsteadOfAddingOne()
    {
        var store = _master.Services.GetRequiredService<MasterStandIn.Store>();
        var id = store.AddProject("Tally", "1.0.0", "tally"u8.ToArray());
        var (runner, connection) = await Connected("Versions");
        runner.ShowMasterProjectsInteraction.RegisterHandler(async ctx =>
        {
            await WaitFor(() => ctx.Input.ProjectsInfoListOutput.Any(x => x.Name == "Tally"), "the projects are listed");
            await ctx.Input.ProjectsInfoListOutput.First(x => x.Name == "Tally").ReloadProjectCommand.Execute();
            await WaitFor(() => ctx.Input.MasterProjectsFinalInfo.Any(x => x.Edited), "the project is downloaded");
            ctx.SetOutput(ctx.Input);
        });
        MasterTaskContactViewModel[] Tasks() => runner.Contacts.OfType<MasterTaskContactViewModel>()
            .Where(x => x.Contact.MasterConnectionGuid == connection.ContactGuid).ToArray();

        await runner.OpenEvvivioMasterProjectsWindowReactiveCommand.Execute();
        await WaitFor(() => Tasks().Length == 1, "the project is a task");
        store.AddProjectVersion(id, "2.0.0", true, "tally 2"u8.ToArray());
        await runner.OpenEvvivioMasterProjectsWindowReactiveCommand.Execute();

        await WaitFor(() => Tasks().Any(x => x.Contact.Version.Contains("2.0.0")), "the task has the newer version");
        Assert.Single(Tasks());
    }

    /// <summary>Connects a new connection to the stand-in and selects it.</summary>
    private async Task<(MainWindowViewModel Runner, MasterConnectionContactViewModel Connection)> Connected(string name)
    {
        var runner = StartRunner();
        runner.SwitchSelectedContactInteraction.RegisterHandler(ctx => ctx.SetOutput(System.Reactive.Unit.Default));
        await WaitFor(() => runner.ActiveChatViewModel != null, "the Runner contact is loaded");
        var (connection, _) = await AddConnection(runner, name, _address, Password);
        await runner.ConnectReactiveCommand.Execute(runner.DefaultConnectArgs!);
        await WaitFor(() => connection.Contact.Status == ConnectionStatus.Connected, "the Runner is connected");
        return (runner, connection);
    }

    /// <summary>The projects window's "Downloaded first" and "Update required first" put a project just downloaded there first.</summary>
    [Fact]
    public async Task ProjectsWindowSortsAProjectDownloadedThereFirst()
    {
        _master.Services.GetRequiredService<MasterStandIn.Store>().AddProject("Tally", "1.0.0", "tally"u8.ToArray());
        var (runner, _) = await Connected("Sorts");
        MasterTasksViewModel window = null!;
        runner.ShowMasterProjectsInteraction.RegisterHandler(async ctx =>
        {
            window = ctx.Input;
            await WaitFor(() => window.ProjectsInfoListOutput.Any(x => x.Name == "Tally"), "the projects are listed");
            await window.ProjectsInfoListOutput.First(x => x.Name == "Tally").ReloadProjectCommand.Execute();
            ctx.SetOutput(window);
        });
        await runner.OpenEvvivioMasterProjectsWindowReactiveCommand.Execute();

        // The sorts are picked here, not in the handler: an exception there leaves the window's command waiting.
        using var active = window.Activator.Activate();
        var firsts = new List<string>();
        foreach (var sort in window.ProjectItemSortTypes.Skip(2))
        {
            window.SelectedProjectItemSortItem = sort;
            firsts.Add(window.ProjectsInfoListOutput[0].Name);
        }

        Assert.Equal(new[] { "Tally", "Tally" }, firsts);
    }

    /// <summary>Loading the Master's tasks again keeps the name of a task's contact.</summary>
    [Fact]
    public async Task TasksLoadedAgainKeepTheirContactsName()
    {
        var (runner, connection) = await Connected("Reloads");
        Select(runner, connection);
        await WaitFor(() => runner.DefaultLoadTasksArgs?.TargetContactGuid == connection.ContactGuid, "load-tasks args follow the connection");
        await runner.LoadTasksReactiveCommand.Execute(runner.DefaultLoadTasksArgs!);
        await WaitFor(() => runner.Contacts.OfType<MasterTaskImpactContactViewModel>().Any(x => x.Contact.MasterConnectionGuid == connection.ContactGuid), "the Master's task is a contact");
        var impact = runner.Contacts.OfType<MasterTaskImpactContactViewModel>().Single(x => x.Contact.MasterConnectionGuid == connection.ContactGuid);
        var (name, settings) = (impact.DisplayName, impact.Contact.Paths!.ContactSettingsFilename);
        var saved = File.GetLastWriteTimeUtc(settings);
        string? Stored()
        {
            try { return JObject.Parse(File.ReadAllText(settings))["DisplayStyle"]!["DisplayName"]!.ToString(); }
            catch (Exception e) when (e is IOException or JsonException) { return null; }
        }

        await runner.LoadTasksReactiveCommand.Execute(runner.DefaultLoadTasksArgs!);

        await WaitFor(() => File.GetLastWriteTimeUtc(settings) > saved && Stored() != null, "the task's contact is saved again");
        Assert.Equal(name, Stored());
        Assert.Equal(name, impact.DisplayName);
    }

    /// <summary>
    /// In the main window, the Master's task is started and then cancelled from the commands panel: the
    /// start closes the panel, the task's contact takes its queue item's status, the stop cancels that item.
    /// The Runner runs on the window's thread with Avalonia's main-thread scheduler, as its App sets it.
    /// </summary>
    [Fact]
    public async Task MasterTaskStartedFromTheCommandsPanelIsCancelledFromIt()
    {
        var store = _master.Services.GetRequiredService<MasterStandIn.Store>();
        Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());
        var scheduler = RxApp.MainThreadScheduler;
        using var session = HeadlessUnitTestSession.StartNew(typeof(ContactSearchTests.HeadlessApp));
        await session.Dispatch(async () =>
        {
            RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
            try
            {
                var (runner, connection) = await Connected("Cancels");
                Select(runner, connection);
                await WaitFor(() => runner.DefaultLoadTasksArgs?.TargetContactGuid == connection.ContactGuid, "load-tasks args follow the connection");
                await runner.LoadTasksReactiveCommand.Execute(runner.DefaultLoadTasksArgs!);
                await WaitFor(() => runner.Contacts.OfType<MasterTaskImpactContactViewModel>().Any(x => x.Contact.MasterConnectionGuid == connection.ContactGuid), "the Master's task is a contact");
                var impact = Assert.Single(runner.Contacts.OfType<MasterTaskImpactContactViewModel>(), x => x.Contact.MasterConnectionGuid == connection.ContactGuid);

                var window = new MainWindow { DataContext = runner };
                window.Show();
                Dispatcher.UIThread.RunJobs();
                window.FindControl<ListBox>("contactItemsControl")!.SelectedItem = impact;
                await WaitFor(() => runner.DefaultCancelTaskImpactArgs?.TargetContactGuid == impact.ContactGuid, "the commands follow the task");
                ContactSearchTests.Click(window, "commandsButton");
                ContactSearchTests.Click(window, "StartTaskImpactListButton");
                await WaitFor(() => impact.TaskStatus == MasterTaskImpactStatus.InQueue, "the task is in the Master's queue");
                Assert.False(runner.IsVisibleCommandsPanel);
                ContactSearchTests.Click(window, "commandsButton");
                ContactSearchTests.Click(window, "CancelTaskImpactListButton");
                await WaitFor(() => store.TaskQueueItems[impact.Contact.LastTaskQueueItemId!.Value].Status == 5, "the queue item is canceled");
                ContactSearchTests.Click(window, "loadTasksFromMasterButton");
                await WaitFor(() => impact.TaskStatus == MasterTaskImpactStatus.Canceled, "the refresh shows the task canceled");
                window.Close();
            }
            finally
            {
                RxApp.MainThreadScheduler = scheduler;
            }
            return 0;
        }, CancellationToken.None);
    }

    private static async Task Rename<T>(EditContactViewModelBase<T> dialog, string name, IInteractionContext<T, T> ctx) where T : Runner.Core.Contacts.IContact
    {
        dialog.DisplayName = name;
        dialog.CloseWindow.RegisterHandler(c => c.SetOutput(System.Reactive.Unit.Default));
        await dialog.ApplyChangesCommand.Execute();
        ctx.SetOutput(dialog.Contact);
    }

    /// <summary>
    /// A project whose dependency is an activity package in the Master's dependency storage runs
    /// through the dependency services the Runner's App registers (030's ConfigureServices).
    /// </summary>
    [Fact]
    public async Task ProjectWithAMasterActivityPackageRunsOnTheRunnersDependencyServices()
    {
        _master.Services.GetRequiredService<MasterStandIn.Store>().Dependencies[("Acme.Deps", "1.0.0")] =
            new("Acme.Deps", "1.0.0", "answers", "tests", null, ActivityPackage());
        var services = new ServiceCollection();
        Runner.DiExtensions.ConfigureServices(services);
        var provider = services.BuildServiceProvider();
        foreach (var type in new[] { typeof(ObsaNex.Assemblies.IAssemblyLoadContextService), typeof(ObsaNex.Nuget.IHttpClientService),
                     typeof(ObsaNex.Nuget.INugetService), typeof(ObsaNex.Nuget.ILocalDependencyService) })
            Locator.CurrentMutable.RegisterConstant(provider.GetRequiredService(type), type);
        var path = RunnerJobsTests.WriteProject("Answers", new ScriptBuilder().WithScriptVariablesExpression<int>("n", "Acme.Deps.Answer.Value")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"answer \" + n").Build());
        var project = new FileSaver(path).ReadProject(out _);
        project.Dependencies.Add(new ProjectDependency { Id = "Acme.Deps", Name = "Acme.Deps", Version = "1.0.0", MasterUrl = _address });
        new FileSaver(path).Save(project);

        var (runner, connection) = await Connected("Storage");
        runner.ShowFileDialogInteraction.RegisterHandler(ctx => ctx.SetOutput(path));
        await runner.AddLocalProjectReactiveCommand.Execute();
        var task = Assert.Single(runner.Contacts.OfType<LocalTaskContactViewModel>(), x => x.DisplayName == "Answers");
        await WaitFor(() => runner.ActiveChatViewModel?.ContactGuid == task.ContactGuid && runner.DefaultStartTaskArgs != null, "the task chat is active");

        await runner.StartTaskReactiveCommand.Execute(runner.DefaultStartTaskArgs!);

        await WaitFor(() => task.TaskStatus is TaskStatus.Complete or TaskStatus.Failed, "the run ends");
        await WaitFor(() => RunnerMoreJobsTests.Logged(runner, "answer 42"), "the package's value is logged");
        Assert.Equal(TaskStatus.Complete, task.TaskStatus);
    }

    /// <summary>A .nupkg whose lib/net10.0/Acme.Deps.Activities.dll holds Acme.Deps.Answer.</summary>
    private static byte[] ActivityPackage()
    {
        var dir = Directory.CreateTempSubdirectory("runner-package").FullName;
        var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")!).Split(Path.PathSeparator).Select(x => MetadataReference.CreateFromFile(x));
        Assert.True(CSharpCompilation.Create("Acme.Deps.Activities",
            new[] { CSharpSyntaxTree.ParseText("namespace Acme.Deps { public static class Answer { public static int Value => 42; } }") },
            references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)).Emit(Path.Combine(dir, "Acme.Deps.Activities.dll")).Success);
        var package = new PackageBuilder { Id = "Acme.Deps", Version = NuGetVersion.Parse("1.0.0"), Description = "answers" };
        package.Authors.Add("tests");
        package.AddFiles(dir, "Acme.Deps.Activities.dll", "lib/net10.0");
        using var stream = new MemoryStream();
        package.Save(stream);
        return stream.ToArray();
    }

    [Theory]
    [InlineData("Wrong password", null, "wrong", "401")]
    [InlineData("Nowhere", "http://127.0.0.1:1/", Password, "Version string portion was too short or too long")]
    public async Task FailedConnectionEndsInTheMessageTheCodeGives(string name, string? address, string password, string error)
    {
        var runner = StartRunner();
        runner.SwitchSelectedContactInteraction.RegisterHandler(ctx => ctx.SetOutput(System.Reactive.Unit.Default));
        await WaitFor(() => runner.ActiveChatViewModel != null, "the Runner contact is loaded");
        var (connection, dialog) = await AddConnection(runner, name, address ?? _address, password);
        Assert.False(dialog.IsSuccessfulConnection);
        Assert.Contains(error, dialog.ConnectionTestText);

        await runner.ConnectReactiveCommand.Execute(runner.DefaultConnectArgs!);
        await WaitFor(() => ChatHas(runner, ChatMessageBuilder.ConnectingFailed(name)) && ChatHas(runner, error), "the chat gives the failure");
        Assert.NotEqual(ConnectionStatus.Connected, connection.Contact.Status);
    }
}
