/*
 * Starts the agent's WPF tray application. The constructor builds a generic host whose container
 * holds the connection, view-model and RDP client services. OnStartup then registers desktop and
 * interaction services in Splat's locator, wires the global error handlers, and claims a
 * machine-wide named mutex so that a second instance shuts down with exit code 1. Once the single
 * instance is confirmed, it creates the tray icon bound to the AppViewModel singleton, hooks the
 * show and exit interactions, and shows the main window only when the settings ask for it. OnExit
 * disconnects from the master, then disposes the tray icon and the host, in that order.
 */
#nullable enable
namespace Agent;

using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using Activities.Interactive;

using VALVINOR.Core;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Extensions;

using CodeContractor.FeatureManagement;

using Core;
using Core.Diagnostics;

using Desktop.Core.Extensions;

using H.NotifyIcon;

using Helpers;

using Images.Core;
using Images.Core.Extensions;

using Interactive.WPF;

using Interactions;

using Logging;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using EVVIVIO.FeatureFlags;
using EVVIVIO.FeatureFlags.Extensions;

using ObsaNex.Assemblies;
using ObsaNex.Helpers;
using ObsaNex.Helpers.Pipes.Services;

using ReactiveUI;

using Rdp;
using Rdp.FreeRdp;

using Splat;

using UI;
using UI.ViewModels;

/// <summary>
/// Interaction logic for App.xaml; partial runtime
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Built in the constructor and disposed in OnExit; OnStartup and OnExit resolve their
    /// singletons from it.
    /// </summary>
    private IHost _host;

    /// <summary>
    /// Loaded from the NotifyIcon resource in OnStartup; it stays null if startup stops at the
    /// single-instance check, hence the null-conditional disposal.
    /// </summary>
    private TaskbarIcon? _notifyIcon;

    /// <summary>
    /// Name of the synchronization object for make sure that only one agent UI instance is running;;
    /// </summary>
    private static readonly string _syncObjectName = "{F2BB6342-1341-4B37-B1F9-27F31F4D6780}";
    /// <summary>
    /// Read once from the settings; when false, the agent runs with only the tray icon until a
    /// ShowWindowInteraction opens a window.
    /// </summary>
    private readonly bool _showWindow;
    /// <summary>
    /// Kept in a static field so the named mutex, and with it the single-instance claim, stays
    /// referenced for the whole process lifetime.
    /// </summary>
    private static Mutex? _syncObject;

    public App(IConnectionSettings settings)
    {
        _showWindow = settings.ShowWindow;
        // A null Options in the settings falls back to default connection options, so the
        // container always holds a non-null instance to register.
        WFreerdpConnectionOptions optionsInstance = settings.Options ?? new WFreerdpConnectionOptions();

        _host = Host
            .CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                services
                    .AddSingleton<AgentConnectionFactory>()
                    .AddSingleton<Transporter>()
                    .AddSingleton<MainWindowViewModel>()
                    .AddSingleton<AppViewModel>()
                    .AddSingleton(settings)
                    .AddSingleton<IRdpClientFactory>((provider) => {
                        // The factory lambda runs when IRdpClientFactory is first resolved, so the
                        // locators, session waiter, options and logger factory registered further
                        // down this chain are already available from the same container.
                        return new ProcessFreeRdpClientFactory(
                            provider.GetService<IFreeRdpClientLocator>(),
                            provider.GetService<IWFreeRdpLocator>(),
                            provider.GetService<ISessionWaiter>(),
                            provider.GetService<WFreerdpConnectionOptions>(),
                            provider.GetService<ILoggerFactory>()
                        );
                    })
                    .AddSingleton<IWebHostMessageService, WebHostMessageService>()
                    .AddSingleton<IFreeRdpClientLocator, AgentFreeRdpClientLocator>()
                    .AddSingleton<IWFreeRdpLocator, AgentWFreeRdpLocator>()
                    .AddSingleton<ISessionWaiter, WtsSessionWaiter>()
                    .AddSingleton(optionsInstance);
            })
            .ConfigureLogging((context, logging) =>
            {
                // Removes the providers that CreateDefaultBuilder adds, so the host's
                // ILoggerFactory has no outputs; the application's own messages go through
                // AgentLogger.
                logging.ClearProviders();
            })
            .Build();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // One instance serves both IRunModeGetter and IRunModeSetter below, so a mode set through
        // one is seen through the other.
        var scriptVariantEnvironment = new ScriptVariantEnvironment();

        Locator
            .CurrentMutable
            .BuildsDesktopSplatRegistrations()
            .RegisterBlockInputProvider()
            .RegisterXdo()
            .RegisterKeyboardEmulator()
            .RegisterMouseEmulator()
            .RegisterVirtualScreen()
            .RegisterImageMatcher()
            .RegisterFileSystem()
            .RegisterFingerprint()
            .RegisterLazySingletonAnd<IRunModeGetter>(() => { return scriptVariantEnvironment; })
            .RegisterLazySingletonAnd<IRunModeSetter>(() => { return scriptVariantEnvironment; })
            .RegisterViewsForViewModels(typeof(App).Assembly);

        Locator
            .CurrentMutable
            .RegisterLazySingleton<IMessage<Activities.Interactive.MessageBox>>(() => { return new Interactive.WPF.MessageBox(); });

        Locator
            .CurrentMutable
            .RegisterLazySingleton<IMessage<Activities.Interactive.InputBox>>(() => { return new Interactive.WPF.InputBox(); });

        Locator
            .CurrentMutable
            .RegisterLazySingleton<IDiagnosticProvider>(() => { return new DiagnosticWindows(); });

        // Must follow the IDiagnosticProvider registration just above; otherwise Locator.Current
        // would hand the connection factory no provider.
        _host.Services.GetRequiredService<AgentConnectionFactory>().SetDiagnostics(Locator.Current.GetService<IDiagnosticProvider>());
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledExceptionMethod;

        LogHelper.ConfigurateLog(nameof(AgentLogger));

        // Connection errors are handled on the UI thread. They are logged as a warning when the
        // notification-logging feature is on and shown in a message box otherwise. SetOutput
        // completes the interaction so the caller's observable finishes.
        MessageInteractions.ConnectionError.RegisterHandler(context =>
        {
            return Observable.Start(() =>
            {
                if (RpaFeatureManager.Default.IsEnabled(Features.RpaUiAgentLoggingInformationNotifications))
                    AgentLogger.Warning(context.Input);
                else
                    System.Windows.MessageBox.Show(context.Input, Agent.Properties.Resources.Warning);

                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        });

        // Because initiallyOwned is true, isNew is false exactly when another process already
        // created a mutex under this name.
        _syncObject = new Mutex(true, _syncObjectName, out var isNew);

        if (!isNew)
        {
            if (RpaFeatureManager.Default.IsEnabled(Features.RpaUiAgentLoggingInformationNotifications))
                AgentLogger.Warning(Agent.Properties.Resources.AgentIsAlreadyRunning);
            else
                System.Windows.MessageBox.Show(Agent.Properties.Resources.AgentIsAlreadyRunning, "EVVIVIO Agent");

            // Exit code 1 marks the duplicate instance. Returning here skips base.OnStartup, the
            // tray icon and the window, though the Splat registrations above have already run.
            Application.Current.Shutdown(1);
            return;
        }

        if (RpaFeatureManager.Default.IsEnabled(Features.RpaAgentSetNoSleepDisplayOnMode))
            ProcessHelper.SetNoSleepDisplayOnMode();

        base.OnStartup(e);
        AgentLogger.Info("Application started");

        _notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
        // H.NotifyIcon (the served successor of Hardcodet's tray icon) shows an icon kept in resources
        // only once it is created explicitly.
        _notifyIcon.ForceCreate();

        // The same AppViewModel singleton backs the tray icon and, through its
        // MainWindowViewModel, the first main window.
        AppViewModel appViewModel = _host.Services.GetRequiredService<AppViewModel>();
        _notifyIcon.DataContext = appViewModel;

        // Needs _notifyIcon already set, because it subscribes to the icon's double-click event.
        RegisterApplicationInteractionHandlers(appViewModel);

        if (_showWindow)
        {
            // An existing main window is reused and only shown; otherwise a new one is created for
            // the app's MainWindowViewModel.
            if (Current.MainWindow == null)
            {
                var window = new MainWindow()
                {
                    ViewModel = appViewModel.MainWindowViewModel!
                };

                Current.MainWindow = window;
            }

            Current.MainWindow.Show();
        }

        // The resolver hook is added only when an IAssemblyLoadContextService is registered in the
        // locator; without one, assembly resolution is left unchanged.
        if (Locator.Current.GetService<IAssemblyLoadContextService>() is { } service)
        {
            AppDomain.CurrentDomain.AssemblyResolve += service.AssemblyResolver;
        }
    }

    private void RegisterApplicationInteractionHandlers(AppViewModel appViewModel)
    {
        appViewModel
            .ShowWindowInteraction
            .RegisterHandler(context =>
            {
                // A main window that is missing or of another type is replaced by a new MainWindow
                // bound to the view model passed with the interaction; an existing MainWindow
                // keeps its own view model.
                if (Current.MainWindow == null
                    || Current.MainWindow is not UI.MainWindow)
                {
                    var window = new MainWindow()
                    {
                        ViewModel = context.Input
                    };

                    Current.MainWindow = window;
                }

                Current.MainWindow.Show();
                context.SetOutput(Unit.Default);
            });

        appViewModel
            .ExitInteraction
            .RegisterHandler(context =>
            {
                Current.Shutdown();
                context.SetOutput(Unit.Default);
            });

        // Double-clicking the tray icon only activates an existing main window; it never creates
        // one.
        _notifyIcon.TrayMouseDoubleClick += (s, e) =>
        {
            Current.MainWindow?.Activate();
        };
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // The disconnect is started before the host is disposed, because the Transporter singleton
        // belongs to the host's container.
        _host.Services.GetRequiredService<Transporter>().DisconnectMasterAsync();

        _notifyIcon?.Dispose();

        _host.Dispose();
        AgentLogger.Info("Application closed");
        base.OnExit(e);
    }

    private void Application_DispatcherUnhandledException(
       object sender,
       DispatcherUnhandledExceptionEventArgs e)
    {
        // Disposing the tray icon first removes it from the notification area before the exception
        // is logged.
        _notifyIcon?.Dispose();
        AgentLogger.Trace("Application unhandled exception");
        AgentLogger.Fatal(e.Exception);
    }

    private void CurrentDomainUnhandledExceptionMethod(object sender, UnhandledExceptionEventArgs e)
    {
        AgentLogger.Trace("Application unhandled exception");
        // Null-conditional access logs null instead of throwing when the event carries no
        // exception object.
        AgentLogger.Fatal(e?.ExceptionObject?.ToString());
    }
}
