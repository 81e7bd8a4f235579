namespace Agent.Core.Diagnostics.Models;

/// <summary>A running process as the diagnostics report it.</summary>
public class Process
{
    public int Id { get; set; }

    public string Name { get; set; }

    public TimeSpan TotalProcessorTime { get; set; }

    /// <summary>Working set in bytes.</summary>
    public long WorkingSet { get; set; }
}
