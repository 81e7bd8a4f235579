using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using ReactiveUI;

namespace Flowchart.Tests;

/// <summary>
/// One thread with a message queue, as the WPF dispatcher gives 068: 069's awaits resume on it,
/// and its main-thread scheduler runs work at once on that thread (ReactiveUI's test setting).
/// </summary>
internal sealed class UiThread : SynchronizationContext
{
    private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();

    public override void Post(SendOrPostCallback d, object? state)
    {
        if (!_queue.IsAddingCompleted)
            _queue.Add((d, state));
    }

    public static void Run(Func<Task> body)
    {
        var context = new UiThread();
        var previous = Current;
        SetSynchronizationContext(context);
        RxApp.MainThreadScheduler = CurrentThreadScheduler.Instance;
        try
        {
            var task = body();
            task.ContinueWith(_ => context._queue.CompleteAdding(), TaskScheduler.Default);
            foreach (var (callback, state) in context._queue.GetConsumingEnumerable())
                callback(state);
            task.GetAwaiter().GetResult();
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }
}
