using Microsoft.AspNetCore.SignalR.Client;

namespace ObsaNex.Helpers.Types;

/// <summary>
/// Reconnects at a fixed interval until the given total time since the connection was lost has passed.
/// </summary>
public class HubConnectionRetryPolicy : IRetryPolicy
{
    private readonly TimeSpan _retryEvery;
    private readonly TimeSpan _maxElapsed;

    public HubConnectionRetryPolicy(TimeSpan retryEvery, TimeSpan maxElapsed)
    {
        _retryEvery = retryEvery;
        _maxElapsed = maxElapsed;
    }

    public TimeSpan? NextRetryDelay(RetryContext retryContext)
        => retryContext.ElapsedTime < _maxElapsed ? _retryEvery : null;
}
