namespace Agent.Hosting.Options;

/// <summary>How often and how far apart an agent start is retried.</summary>
public class RetryPolicyOptions
{
    public int RetryCount { get; set; } = 3;

    /// <summary>Seconds between attempts.</summary>
    public int RetryPeriod { get; set; } = 10;

    public bool RetryAgentStart { get; set; } = true;
}
