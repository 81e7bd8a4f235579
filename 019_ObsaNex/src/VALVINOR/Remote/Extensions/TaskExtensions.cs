using System;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote.Extensions;

public static class TaskExtensions
{
    public static async Task<T> WrapWithCancellationToken<T>(this Task<T> task, CancellationToken token)
    {
        using var cts = new CancellationTokenSource();
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, token);
        var cancellationTask = Task.Delay(-1, linkedCts.Token)
            .ContinueWith<T>(t => throw t.Exception!);
        try
        {
            return await await Task.WhenAny(task, cancellationTask)
                .ConfigureAwait(false);
        }
        finally
        {
            cts.Cancel();
        }
    }

    public static ValueTask<T> WrapWithCancellationToken<T>(this ValueTask<T> task, CancellationToken token) =>
        new(WrapWithCancellationToken(task.AsTask(), token));
}
