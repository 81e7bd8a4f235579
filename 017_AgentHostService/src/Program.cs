/*
 * Command-line entry point that dispatches on one of three verbs. "run" builds and runs a generic
 * host set up as a Windows service, with NLog logging and the platform-specific services, and
 * blocks until the host shuts down. "install" and "uninstall" manage a Windows service
 * registration whose command line is this executable plus run arguments derived from the install
 * options. The exit code is 0 on success, 1 when the service is already installed or not
 * installed, and -1 when parsing fails.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;
using AgentHostService.CommandLine;
using AgentHostService.Extensions;
using CommandLine;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using ObsaNex.MasterConnection.HostHub;
using ObsaNex.ServiceControl;

namespace AgentHostService;

internal class Program
{
    const string EvvivioAgentHostServiceName = "EvvivioAgentHostService";
    const string EvvivioAgentHostDisplayName = "EVVIVIO Agent Host Service";

    static int Main(string[] args)
    {
        // An unknown verb or bad options falls through to the last mapping and returns -1.
        return Parser.Default.ParseArguments<RunOptions, InstallOptions, UninstallOptions>(args)
            .MapResult(
                (RunOptions options)       => Run(options),
                (InstallOptions options)   => Install(options),
                (UninstallOptions options) => Uninstall(options),
                _                          => -1);
    }

    static int Run(RunOptions options)
    {

        var host = Host.CreateDefaultBuilder()
            .ConfigureAppConfiguration(StartupExtensions.BindConfiguration)
            .ConfigureLogging((context, logging) =>
            {
                // Removing the default providers leaves NLog, configured from the "NLog"
                // configuration section, as the only logging provider set up here.
                logging
                    .ClearProviders()
                    .AddNLog(new NLogLoggingConfiguration(context.Configuration.GetSection("NLog")));
            })
            .UseWindowsService(serviceOptions =>
            {
                serviceOptions.ServiceName = EvvivioAgentHostServiceName;
            })
            .ConfigureServices((context, services) =>
            {
                // Registration only records factories, so platform-specific failures from the
                // throwing registrations appear when a service is resolved, not here.
                _ = services
                        .AddAgentProcessMonitor()
                        .AddAgentProcessService()
                        .AddAgentService()
                        .AddEventLogLoggerProvider()
                        .AddFileSystem()
                        .AddFreeRdpClientLocator()
                        .AddHostHubConnection()
                        .AddProcessFunctions()
                        .AddRdpClientFactory()
                        .AddRdpProcessLocator()
                        .AddSessionService()
                        .AddSessionWaiter()
                        .AddTerminalServicesManager()
                        .AddUserService()
                        .AddWFreeRdpClientLocator()
                        .AddHostedService<Agent.Hosting.AgentHostBackgroundService>()
                        .AddHostingConfiguration(context);
            })
            .Build();

        // Run blocks until the host stops; the using then disposes the host and its services.
        using (host)
        {
            host.Run();
        }

        return 0;
    }

    static int Install(InstallOptions options)
    {
        using var serviceControl = GetServiceControl();
        // An existing service is left untouched and the command reports failure with exit code 1.
        using var service = serviceControl.FindService(EvvivioAgentHostServiceName);

        if (service is not null)
        {
            Console.WriteLine(Properties.CliResources.WindowsService_AlreadyInstalled);
            return 1;
        }

        // The service is created to launch this same executable in "run" mode with the options
        // given at install time.
        var newService = serviceControl.CreateService(
            EvvivioAgentHostServiceName,
            EvvivioAgentHostDisplayName,
            GetThisExecutablePath(),
            GetRunArguments(options));

        using (newService)
        {
            // Starts the service only if it is not already running after creation.
            if (!newService.IsRunning)
            {
                newService.Start();
            }
        }

        Console.WriteLine(Properties.CliResources.WindowsService_InstallSuccess);
        return 0;
    }

    static int Uninstall(UninstallOptions options)
    {
        using var serviceControl = GetServiceControl();
        // Not disposed here because it may be null; it is disposed in the using block once found.
        var service = serviceControl.FindService(EvvivioAgentHostServiceName);

        if (service is null)
        {
            Console.WriteLine(Properties.CliResources.WindowsService_NotInstalled);
            return 1;
        }

        using (service)
        {
            // A running service is stopped before it is deleted.
            if (service.IsRunning)
            {
                service.Stop();
            }

            service.Delete();
        }

        Console.WriteLine(Properties.CliResources.WindowsService_UninstallSuccess);
        return 0;
    }

    static IServiceControl GetServiceControl()
    {
        IServiceControl? serviceControl = null;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            serviceControl = new WindowsServiceControl();
        }

        // Only Windows has a service control implementation; other platforms throw.
        return serviceControl ?? throw new PlatformNotSupportedException();
    }

    static string[] GetRunArguments(InstallOptions options)
    {
        var args = Parser.Default.FormatCommandLineArgs(options);
        // The formatted arguments start with the verb, so swapping the first element turns an
        // install command line into a run command line: ["install", opts...] becomes ["run",
        // opts...].
        args[0] = "run";
        return args;
    }

    static string GetThisExecutablePath()
    {
        using var process = Process.GetCurrentProcess();
        // The current process's main module and its file name are assumed non-null.
        return process.MainModule!.FileName!;
    }
}
