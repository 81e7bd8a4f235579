namespace Agent.Hosting.Options;

/// <summary>The agent program the host starts for each agent user.</summary>
public class AgentProcessOptions
{
    public string? ExecutablePath { get; set; }
}
