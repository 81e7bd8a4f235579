using System.Diagnostics;
using ObsaNex.Helpers;

namespace Agent.Hosting.Processes;

/// <summary>A running agent program and the user it runs as.</summary>
public interface IAgent : IDisposable
{
    UserName UserName { get; }

    Process Process { get; }
}

/// <summary>An agent program's process; disposing it releases the process handle only.</summary>
public sealed class AgentProcess : IAgent
{
    public AgentProcess(UserName userName, Process process)
    {
        UserName = userName;
        Process = process ?? throw new ArgumentNullException(nameof(process));
    }

    public UserName UserName { get; }

    public Process Process { get; }

    public void Dispose() => Process.Dispose();
}
