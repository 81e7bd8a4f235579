using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Engine
{
    /// <summary>
    /// Owned by the runner: Pause makes every token handed out wait in WaitWhilePausedAsync until
    /// Resume is called.
    /// </summary>
    public sealed class PauseTokenSource
    {
        private volatile TaskCompletionSource<bool> _paused;

        public bool IsPaused => _paused != null;

        public PauseToken Token => new PauseToken(this);

        public void Pause()
        {
            Interlocked.CompareExchange(ref _paused, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously), null);
        }

        public void Resume()
        {
            Interlocked.Exchange(ref _paused, null)?.TrySetResult(true);
        }

        internal Task WaitWhilePausedAsync() => _paused?.Task ?? Task.CompletedTask;
    }

    /// <summary>
    /// A default token (no source) is never paused.
    /// </summary>
    public readonly struct PauseToken
    {
        private readonly PauseTokenSource _source;

        public PauseToken(PauseTokenSource source)
        {
            _source = source;
        }

        public bool IsPaused => _source?.IsPaused == true;

        public Task WaitWhilePausedAsync() => _source?.WaitWhilePausedAsync() ?? Task.CompletedTask;
    }
}
