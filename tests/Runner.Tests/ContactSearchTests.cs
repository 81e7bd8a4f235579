using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using ReactiveUI;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Views;
using Splat;
using VALVINOR;
using VALVINOR.Core.Base;
using Xunit;

namespace Runner.Tests;

/// <summary>The Runner's main window on Avalonia's headless platform, on the view model the Runner tests start.</summary>
public sealed class ContactSearchTests
{
    public sealed class HeadlessApp : Application
    {
        public override void Initialize() => Styles.Add(new FluentTheme());

        public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<HeadlessApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    [Fact]
    public async Task SearchTextHidesTheContactWhoseNameDoesNotMatch()
    {
        var script = new ScriptBuilder().WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "hi").Build();
        var (runner, searched) = await RunnerJobsTests.StartWithProject("Searched one", script);
        runner.ShowFileDialogInteraction.RegisterHandler(ctx => ctx.SetOutput(RunnerJobsTests.WriteProject("Other one", script)));
        await runner.AddLocalProjectReactiveCommand.Execute();
        var other = Assert.Single(runner.Contacts.OfType<LocalTaskContactViewModel>(), x => x.DisplayName == "Other one");
        // The window's WhenActivated bindings, as the Runner's UseReactiveUI registers them.
        Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());

        using var session = HeadlessUnitTestSession.StartNew(typeof(HeadlessApp));
        var visible = await session.Dispatch(() =>
        {
            var window = new MainWindow { DataContext = runner };
            window.Show();
            Dispatcher.UIThread.RunJobs();
            // The box's throttle runs on the tests' current-thread main scheduler, so the search is applied here.
            window.FindControl<TextBox>("contactsSearchTextBox")!.Text = "searched";
            Dispatcher.UIThread.RunJobs();
            var list = window.FindControl<ListBox>("contactItemsControl")!;
            return (list.ContainerFromItem(searched)?.IsVisible, list.ContainerFromItem(other)?.IsVisible);
        }, CancellationToken.None);
        Assert.Equal((true, false), visible);
    }
}
