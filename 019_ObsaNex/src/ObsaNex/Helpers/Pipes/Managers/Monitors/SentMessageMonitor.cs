/*
 * Tracks one sent message against its own acknowledgment deadline. The stopwatch starts in the
 * constructor, so IsTimeoutExpired measures the time since the monitor was created. Equality and
 * hashing use only Id, so two monitors for the same id are equal whatever their message or
 * timeout.
 */
using ObsaNex.Helpers.Pipes.Messages;
using System;
using System.Diagnostics;

namespace ObsaNex.Helpers.Pipes.Managers.Monitors
{
    public sealed class SentMessageMonitor : IEquatable<SentMessageMonitor>
    {
        private readonly Stopwatch _internalTimer;

        public SentMessageMonitor(Guid id, IPipeMessage message, TimeSpan timeout)
        {
            Id = id;
            Message = message;
            Timeout = timeout;
            _internalTimer = new Stopwatch();
            _internalTimer.Start();
        }

        public Guid Id { get; }
        public IPipeMessage Message { get; }
        public TimeSpan Timeout { get; }

        /// <summary>
        /// The comparison is &gt;=, so a zero Timeout counts as expired at once.
        /// </summary>
        public bool IsTimeoutExpired() => _internalTimer.Elapsed >= Timeout;

        public override bool Equals(object obj) => obj is SentMessageMonitor monitor && Equals(monitor);

        public bool Equals(SentMessageMonitor other) => other is not null && NotNullEquals(other);

        private bool NotNullEquals(SentMessageMonitor other) => Id == other.Id;

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
