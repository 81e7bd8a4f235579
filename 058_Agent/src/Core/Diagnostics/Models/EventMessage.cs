namespace Agent.Core.Diagnostics.Models;

/// <summary>An entry of a Windows event log.</summary>
public class EventMessage
{
    public DateTime TimeGenerated { get; set; }

    public string EntryType { get; set; }

    public string Source { get; set; }

    public string Message { get; set; }
}
