/*
 * Implements the SignalR client's reconnect policy. Each retry waits according to a fixed schedule
 * indexed by the number of retries so far, and reconnecting stops once the total elapsed time
 * passes a caller-given limit.
 */
namespace ObsaNex.HubConnection
{
    using System;

    using Microsoft.AspNetCore.SignalR.Client;

    public sealed class ConnectionRetryPolicy : IRetryPolicy
    {
        public static readonly TimeSpan DefaultDelay = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Schedule used by CustomLongWithDifferentDelays: an immediate first retry, then growing
        /// waits up to three minutes.
        /// </summary>
        private static readonly TimeSpan[] _delays = { TimeSpan.Zero, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(45), TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(3) };

        private readonly TimeSpan _maxElapsedTime;
        private readonly TimeSpan[] _retryDelays;

        private ConnectionRetryPolicy(TimeSpan maxElapsedTime, params TimeSpan[] retryDelays)
        {
            _maxElapsedTime = maxElapsedTime;

            // A null or empty schedule becomes a single 15-second delay, which NextRetryDelay then
            // repeats for every retry.
            if (retryDelays == null || retryDelays.Length == 0)
            {
                _retryDelays = new TimeSpan[] { DefaultDelay };
                return;
            }

            _retryDelays = retryDelays;
        }

        /// <summary>
        /// Returns null, which tells the client to stop, once elapsed time exceeds the limit;
        /// otherwise returns the delay at index PreviousRetryCount, clamped to the last entry.
        /// Example with the default schedule: count 2 gives 20 seconds, and count 6 or higher gives
        /// 3 minutes.
        /// </summary>
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            if (retryContext.ElapsedTime > _maxElapsedTime)
            {
                return null; // stop retrying
            }
            if (_retryDelays.Length > retryContext.PreviousRetryCount)
            {
                return _retryDelays[retryContext.PreviousRetryCount];
            }

            return _retryDelays[^1];
        }

        public static IRetryPolicy CustomLongWithDifferentDelays(TimeSpan maxElapsedTime)
        {
            return new ConnectionRetryPolicy(maxElapsedTime, _delays);
        }
    }
}
