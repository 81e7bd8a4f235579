using System.Diagnostics;

namespace ObsaNex.Helpers;

/// <summary>
/// Process queries that need the operating system.
/// </summary>
public interface IProcessFunctions
{
    /// <summary>
    /// Returns null when the parent is unknown or has already exited.
    /// </summary>
    Process? GetParent(Process process);
}
