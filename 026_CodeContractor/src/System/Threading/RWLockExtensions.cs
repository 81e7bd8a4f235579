using System;

namespace System.Threading
{
    /// <summary>
    /// Wraps ReaderWriterLockSlim enter/exit pairs as IDisposable scopes so a using block always
    /// releases the lock, even on exceptions.
    /// </summary>
    public static class RWLockExtensions
    {
        private sealed class ActionDisposable : IDisposable
        {
            private readonly Action _action;
            public ActionDisposable(Action action)
            {
                // The action runs on every Dispose call; disposing a scope twice exits the lock
                // twice.
                _action = action ?? throw new ArgumentNullException(nameof(action));
            }
            public void Dispose()
            {
                _action();
            }
        }

        /// <summary>
        /// Gets a <see cref="IDisposable"/> read lock representation as a scope.
        /// Example:
        /// <code>
        /// {
        ///     using(_lock.GetReadLock())
        ///     {
        ///         //read something...
        ///     }
        /// }
        /// </code>
        /// </summary>
        /// <param name="lock">This <see cref="ReaderWriterLockSlim"/>.</param>
        /// <returns>A scope that contains the <see cref="IDisposable"/> read lock representaion.</returns>
        public static IDisposable GetReadLock(this ReaderWriterLockSlim @lock)
        {
            // Enter happens before the scope object exists, so if entering throws there is nothing
            // to dispose and no exit is run.
            @lock.EnterReadLock();
            return new ActionDisposable(() => @lock.ExitReadLock());
        }

        /// <summary>
        /// Gets a <see cref="IDisposable"/> upgradable read lock representation as a scope.
        /// Example:
        /// <code>
        /// {
        ///     using(_lock.GetUpgradeableReadLock())
        ///     {
        ///         //read something...
        ///     }
        /// }
        /// </code>
        /// </summary>
        /// <param name="lock">This <see cref="ReaderWriterLockSlim"/>.</param>
        /// <returns>A scope that contains the <see cref="IDisposable"/> upgradable read lock representaion.</returns>
        public static IDisposable GetUpgradeableReadLock(this ReaderWriterLockSlim @lock)
        {
            // Only one thread at a time may hold the upgradeable lock; a write lock may be taken
            // inside this scope.
            @lock.EnterUpgradeableReadLock();
            return new ActionDisposable(() => @lock.ExitUpgradeableReadLock());
        }

        /// <summary>
        /// Gets a <see cref="IDisposable"/> write lock representation as a scope.
        /// Example:
        /// <code>
        /// {
        ///     using(_lock.GetWriteLock())
        ///     {
        ///         //write something...
        ///     }
        /// }
        /// </code>
        /// </summary>
        /// <param name="lock">This <see cref="ReaderWriterLockSlim"/>.</param>
        /// <returns>A scope that contains the <see cref="IDisposable"/> write lock representaion.</returns>
        public static IDisposable GetWriteLock(this ReaderWriterLockSlim @lock)
        {
            // Must be disposed on the same thread that entered; ReaderWriterLockSlim has thread
            // affinity.
            @lock.EnterWriteLock();
            return new ActionDisposable(() => @lock.ExitWriteLock());
        }
    }
}
