using AgentHostService.Properties;
using CommandLine;

namespace AgentHostService.CommandLine;

/// <summary>What the host needs to sign in to Master and start agents; `install` hands them on to `run`.</summary>
public interface ICredentialOptions
{
    string MachineId { get; set; }
    string EvvivioMasterUrl { get; set; }
    string? EvvivioAgentExecutablePath { get; set; }
}

/// <summary>The options `run` and `install` share; each verb is its own class, so `Main` maps each to its own handler.</summary>
public abstract class CredentialOptions : ICredentialOptions
{
    [Option("machine-id", Required = true, HelpText = nameof(CliResources.ICredentialOptions_MachineId), ResourceType = typeof(CliResources))]
    public string MachineId { get; set; } = "";

    [Option("master-url", Required = true, HelpText = nameof(CliResources.ICredentialOptions_EvvivioMasterUrl), ResourceType = typeof(CliResources))]
    public string EvvivioMasterUrl { get; set; } = "";

    [Option("agent-path", HelpText = nameof(CliResources.ICredentialOptions_EvvivioAgentExecutablePath), ResourceType = typeof(CliResources))]
    public string? EvvivioAgentExecutablePath { get; set; }
}

[Verb("run", HelpText = nameof(CliResources.RunOptions), ResourceType = typeof(CliResources))]
public class RunOptions : CredentialOptions
{
}

[Verb("install", HelpText = nameof(CliResources.InstallOptions), ResourceType = typeof(CliResources))]
public class InstallOptions : CredentialOptions
{
}

[Verb("uninstall", HelpText = nameof(CliResources.UninstallOptions), ResourceType = typeof(CliResources))]
public class UninstallOptions
{
}
