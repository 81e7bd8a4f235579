/*
 * Lets a caller stop waiting on a task once a token is cancelled: whichever finishes first
 * decides, and cancellation throws OperationCanceledException while the task itself keeps running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Activities.PDF
{
    internal static class TaskExtensions
    {
        internal static async Task WithCancellation(this Task task, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs))
                if (task != await Task.WhenAny(task, tcs.Task))
                    throw new OperationCanceledException(cancellationToken);
        }
    }
}
