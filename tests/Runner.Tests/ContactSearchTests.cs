using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using ReactiveUI;
using Runner.Core.ViewModels;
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
        // The added task is selected; its chat becomes active off the window's thread before the window binds to it.
        await RunnerJobsTests.WaitFor(() => runner.ActiveChatViewModel?.ContactGuid == other.ContactGuid, "the other task's chat is active");
        var visible = await InWindow(runner, window =>
        {
            // The box's throttle runs on the tests' current-thread main scheduler, so the search is applied here.
            window.FindControl<TextBox>("contactsSearchTextBox")!.Text = "searched";
            Dispatcher.UIThread.RunJobs();
            var list = window.FindControl<ListBox>("contactItemsControl")!;
            return (list.ContainerFromItem(searched)?.IsVisible, list.ContainerFromItem(other)?.IsVisible);
        });
        Assert.Equal((true, false), visible);
    }

    /// <summary>The commands panel's button closes the panel it opened, with a task selected.</summary>
    [Fact]
    public async Task CommandsPanelClosesFromItsButtonWithATaskSelected()
    {
        var script = new ScriptBuilder().WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "hi").Build();
        var (runner, _) = await RunnerJobsTests.StartWithProject("Panel one", script);
        var visible = await InWindow(runner, window =>
        {
            Click(window, "commandsButton");
            var opened = window.FindControl<Panel>("commandsPanel")!.IsVisible;
            Click(window, "commandsButton");
            return (opened, window.FindControl<Panel>("commandsPanel")!.IsVisible);
        });
        Assert.Equal((true, false), visible);
    }

    /// <summary>
    /// Shows the main window on the view model, with the window's WhenActivated bindings as the Runner's
    /// UseReactiveUI registers them, and runs the action on the window's thread.
    /// </summary>
    private static async Task<T> InWindow<T>(MainWindowViewModel runner, Func<MainWindow, T> action)
    {
        Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());
        using var session = HeadlessUnitTestSession.StartNew(typeof(HeadlessApp));
        return await session.Dispatch(() =>
        {
            var window = new MainWindow { DataContext = runner };
            window.Show();
            Dispatcher.UIThread.RunJobs();
            return action(window);
        }, CancellationToken.None);
    }

    /// <summary>A left click in the middle of the window's named button.</summary>
    internal static void Click(Window window, string button) => Click(window, window.FindControl<Button>(button)!);

    /// <summary>A left click in the middle of the control.</summary>
    internal static void Click(Window window, Control control)
    {
        var at = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }
}
