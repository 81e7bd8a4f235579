using System;
using ObsaNex.Helpers.Pipes.Messages;

namespace ObsaNex.Helpers.Pipes.Options;

/// <summary>
/// First pings and expects pongs; Second answers pings.
/// </summary>
public enum PipeManagerMode
{
    First,
    Second,
}

/// <summary>
/// NumberOfTries 0 retries until the link is back.
/// </summary>
public sealed class PipeReconnectOptions
{
    public bool Enabled { get; set; }
    public int NumberOfTries { get; set; }
    public TimeSpan RetryEvery { get; set; }
}

public sealed class PipeManagerOptions
{
    public PipeManagerMode ManagerMode { get; set; }
    public string ReadingPipeName { get; set; }
    public string WritingPipeName { get; set; }
    public bool PingEnabled { get; set; } = true;
    public TimeSpan PingRate { get; set; } = TimeSpan.FromSeconds(2);

    /// <summary>
    /// InfiniteTimeSpan turns timeouts off.
    /// </summary>
    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);
    public PipeReconnectOptions ReconnectPolicy { get; set; } = new();
    public bool IsEchoServer { get; set; }
    public bool IsEchoClient { get; set; }
    public string EchoServerPipeName { get; set; }
    public Action<IHandshakeMessage>? EchoServerCallback { get; set; }
}
