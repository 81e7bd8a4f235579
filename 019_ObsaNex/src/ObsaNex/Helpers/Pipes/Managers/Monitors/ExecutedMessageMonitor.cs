/*
 * Pairs a message id with a TaskCompletionSource that SendAndWaitAsync awaits, and with a
 * ReturnedMessage slot that it reads the reply from once that task completes.
 */
using ObsaNex.Helpers.Pipes.Messages;
using System;
using System.Threading.Tasks;

namespace ObsaNex.Helpers.Pipes.Managers.Monitors
{
    public sealed class ExecutedMessageMonitor
    {
        public ExecutedMessageMonitor(Guid id)
        {
            Id = id;
            IsCompleted = new TaskCompletionSource<bool>();
        }

        public Guid Id { get; }
        public TaskCompletionSource<bool> IsCompleted { get; }
        public ICompletedMessage ReturnedMessage { get; set; }
    }
}
