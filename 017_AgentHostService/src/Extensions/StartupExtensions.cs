using Agent.Hosting.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using ObsaNex.MasterConnection.HostHub;

namespace AgentHostService.Extensions;

static class StartupExtensions
{
    /// <summary>The `run` options as configuration keys.</summary>
    private static readonly Dictionary<string, string> SwitchMappings = new()
    {
        ["--machine-id"] = "HostHub:MachineId",
        ["--master-url"] = "HostHub:MasterUri",
        ["--agent-path"] = "AgentProcess:ExecutablePath",
    };

    /// <summary>
    /// appsettings.json beside the program (a service starts in another folder), then the command line
    /// the verb was parsed from.
    /// </summary>
    internal static void BindConfiguration(HostBuilderContext context, IConfigurationBuilder builder)
        => builder
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddCommandLine(Environment.GetCommandLineArgs().Skip(1).ToArray(), SwitchMappings);

    internal static IServiceCollection AddHostingConfiguration(this IServiceCollection services, HostBuilderContext context)
    {
        var configuration = context.Configuration;
        services.Configure<HostHubConnectionOptions>(configuration.GetSection("HostHub"));
        services.Configure<RdpUserServiceOptions>(configuration.GetSection("RdpUserService"));
        services.Configure<RetryPolicyOptions>(configuration.GetSection("RetryPolicy"));
        services.Configure<AgentProcessOptions>(configuration.GetSection("AgentProcess"));
        return services;
    }
}
