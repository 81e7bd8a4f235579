/*
 * Registers the host's services in dependency injection, picking a Windows or Linux implementation
 * at registration time through OperatingSystem checks. When a service has no implementation for
 * the current platform, a factory that throws is registered instead. Startup therefore still
 * succeeds, and the PlatformNotSupportedException only surfaces when that service is resolved.
 * Each method returns the same collection, so the calls can be chained in any order.
 */
using Agent.Hosting;
using Agent.Hosting.Options;
using Agent.Hosting.Processes;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using Agent.Rdp.FreeRdp;
using AgentHostService.UserSessions;
using Cassia;
using ObsaNex.Helpers;
using ObsaNex.MasterConnection;
using ObsaNex.MasterConnection.HostHub;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Configuration;
using Microsoft.Extensions.Logging.EventLog;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using System.Net.Http;

namespace AgentHostService.Extensions;

static class ServiceCollectionExtensions
{
    internal static IServiceCollection AddEventLogLoggerProvider(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            // Binds EventLogSettings options for the event log provider; on other platforms
            // nothing is registered and the collection is returned unchanged.
            LoggerProviderOptions.RegisterProviderOptions< EventLogSettings, EventLogLoggerProvider>(services);
        }
        
        return services;
    }

    internal static IServiceCollection AddFileSystem(this IServiceCollection services)
        => services.AddSingleton<IFileSystem, FileSystem>();

    internal static IServiceCollection AddTerminalServicesManager(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<ITerminalServicesManager, TerminalServicesManager>();
        }

        // A throwing registration rather than none, so consumers get an exception that names the
        // service type instead of a missing-service error.
        return services.ThrowPlatformNotSupported<ITerminalServicesManager>();
    }

    internal static IServiceCollection AddProcessFunctions(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<IProcessFunctions, WindowsProcessFunctions>();
        }

        if (OperatingSystem.IsLinux())
        {
            return services.AddSingleton<IProcessFunctions, LinuxProcessFunctions>();
        }

        return services.ThrowPlatformNotSupported<IProcessFunctions>();
    }

    internal static IServiceCollection AddSessionWaiter(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<ISessionWaiter, WtsSessionWaiter>();
        }

        // Unlike most services here, non-Windows platforms get a working fallback rather than a
        // throwing registration.
        return services.AddSingleton<ISessionWaiter, UserProcessSessionWaiter>();
    }

    internal static IServiceCollection AddFreeRdpClientLocator(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            // Windows is the only platform with a FreeRdpClient.exe locator; the locator class
            // itself is marked Windows-only.
            return services.AddSingleton<IFreeRdpClientLocator, AgentHostFreeRdpClientLocator>();
        }

        return services.ThrowPlatformNotSupported<IFreeRdpClientLocator>();
    }
    internal static IServiceCollection AddWFreeRdpClientLocator(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<IWFreeRdpLocator, AgentHostWFreeRdpLocator>();
        }

        return services.ThrowPlatformNotSupported<IWFreeRdpLocator>();
    }

    internal static IServiceCollection AddRdpClientFactory(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            // Windows and Linux each get a process-based client factory of their own; any other
            // platform gets the throwing registration.
            return services.AddSingleton<IRdpClientFactory, ProcessFreeRdpClientFactory>();
        }

        if (OperatingSystem.IsLinux())
        {
            return services.AddSingleton<IRdpClientFactory, ProcessXFreeRdpClientFactory>();
        }

        return services.ThrowPlatformNotSupported<IRdpClientFactory>();
    }

    internal static IServiceCollection AddSessionService(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<ISessionService, CassiaSessionService>();
        }

        if (OperatingSystem.IsLinux())
        {
            return services.AddSingleton<ISessionService, LinuxSessionService>();
        }

        return services.ThrowPlatformNotSupported<ISessionService>();
    }

    internal static IServiceCollection AddUserService(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            // Only Windows has a user service.
            return services.AddSingleton<IUserService, RdpUserService>();
        }

        return services.ThrowPlatformNotSupported<IUserService>();
    }

    internal static IServiceCollection AddAgentProcessMonitor(this IServiceCollection services)
        => services.AddSingleton<IAgentProcessMonitor, AgentProcessMonitor>();

    internal static IServiceCollection AddRdpProcessLocator(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<IRdpProcessLocator, SessionMakerRdpLocator>();
        }

        // Non-Windows platforms get an empty locator rather than a throwing one, so components
        // that depend on IRdpProcessLocator can still be built.
        return services.AddSingleton<IRdpProcessLocator, EmptyRdpProcessLocator>();
    }
    internal static IServiceCollection AddAgentProcessService(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<IAgentProcessService, AgentProcessService>();
        }

        return services.ThrowPlatformNotSupported<IAgentProcessService>();
    }

    /// <summary>
    /// A plain ILogger is forwarded to ILogger&lt;Program&gt; so the connection factory can take a
    /// non-generic logger. One HttpClient is created when services are registered and shared as a
    /// singleton. IHostHubConnection comes from the factory's GetHostHubConnection on first
    /// resolution and is then reused.
    /// </summary>
    internal static IServiceCollection AddHostHubConnection(this IServiceCollection services)
    => services
        .AddSingleton<ILogger>(p => p.GetRequiredService<ILogger<Program>>())
        .AddSingleton<HttpClient>(new HttpClient())
        .AddSingleton<IHostHubConnectionFactory>(provider => new HostHubConnectionFactory(
            httpClient: provider.GetRequiredService<HttpClient>(),
            hostHubOptions: provider.GetRequiredService<IOptions<HostHubConnectionOptions>>(),
            logger: provider.GetRequiredService<ILogger>()
            ))
        .AddSingleton<IHostHubConnection>(provider => provider.GetRequiredService<IHostHubConnectionFactory>().GetHostHubConnection());

    internal static IServiceCollection AddAgentService(this IServiceCollection services)
    {
        if (OperatingSystem.IsWindows())
        {
            return services.AddSingleton<IAgentService, AgentRetryService>();
        }

        if (OperatingSystem.IsLinux())
        {
            return services.AddSingleton<IAgentService, LinuxAgentService>();
        }

        return services.ThrowPlatformNotSupported<IAgentService>();
    }

    /// <summary>
    /// The factory runs only when TService is resolved, so registration never throws. Each attempt
    /// to resolve it throws a PlatformNotSupportedException naming the type.
    /// </summary>
    internal static IServiceCollection ThrowPlatformNotSupported<TService>(this IServiceCollection services)
        where TService : class
    {
        return services.AddSingleton<TService>(_ =>
        {
            throw new PlatformNotSupportedException($"Service of type {typeof(TService)} is not available on this platform.");
        });
    }
}
