using System;
using ObsaNex.Helpers.Pipes.Options;
using ObsaNex.Helpers.Pipes.Utils;
using ObsaNex.Helpers.StreamManagers;

namespace ObsaNex.Helpers.Pipes.Managers.Builders;

/// <summary>
/// Defaults: pings every 2 s, 10 s timeout, no reconnection.
/// </summary>
public sealed class PipeManagerBuilder
{
    private readonly PipeManagerOptions _options;

    public PipeManagerBuilder(PipeManagerMode mode) => _options = new PipeManagerOptions { ManagerMode = mode };

    public PipeManagerBuilder WithEchoClient()
    {
        _options.IsEchoClient = true;
        _options.EchoServerPipeName = PipeNameHelper.GetEchoServerPipeName();
        return this;
    }

    /// <summary>
    /// The peer uses the same names swapped.
    /// </summary>
    public PipeManagerBuilder WithNames(string readingPipeName, string writingPipeName)
    {
        _options.ReadingPipeName = readingPipeName;
        _options.WritingPipeName = writingPipeName;
        return this;
    }

    public PipeManagerBuilder WithoutTimeout()
    {
        _options.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        return this;
    }

    public PipeManagerBuilder WithoutPings()
    {
        _options.PingEnabled = false;
        return this;
    }

    public PipeManagerBuilder WithReconnection(TimeSpan retryEvery, int numberOfTries)
    {
        _options.ReconnectPolicy = new PipeReconnectOptions { Enabled = true, RetryEvery = retryEvery, NumberOfTries = numberOfTries };
        return this;
    }

    public IPipeManager Build() => new PipeManager(_options, null, new DataContractStreamManager(PipeManager.DefaultTypes));
}
