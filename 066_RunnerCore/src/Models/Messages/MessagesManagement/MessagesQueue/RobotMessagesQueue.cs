/*
 * Queues raw robot output as strings for one launch and turns each string into a robot log message
 * through MessagesManager, in arrival order. The first message after a start, or after
 * FinishDequeueMessages, is passed with the first-message flag set.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Runner.Core.Models.Messages.MessagesManagement.MessagesQueue
{
    public sealed class RobotMessagesQueue : MessagesQueueBase
    {
        protected readonly ConcurrentQueue<string> _messagesQueue;
        private readonly Guid _launchGuid;
        
        private bool _isFirstRobotMessage = true;
        
        public RobotMessagesQueue(Guid launchGuid, MessagesManager messagesManager, string contactDisplayName)
            : base(contactDisplayName, messagesManager)
        {
            _launchGuid = launchGuid;
            _contactDisplayName = contactDisplayName;

            _messagesQueue = new ConcurrentQueue<string>();
        }

        public override void Enqueue(object messageData)
        {
            // Non-null data of any type is stored as its ToString text, and null is ignored.
            if (messageData != null)
                _messagesQueue.Enqueue(messageData.ToString());
        }
        public override void StartDequeueMessages()
        {
            DequeueRobotMessages();
        }

        public override async Task FinishDequeueMessages()
        {
            while (!_messagesQueue.IsEmpty)
                await Task.Delay(QueueItemsCountCheckDelay);

            DequeueEnabled = false;
            // Resetting the flag here makes the next run mark its first message again.
            _isFirstRobotMessage = true;
            await Task.Delay(DequeueStartDelay);
        }

        private async Task DequeueRobotMessages()
        {
            DequeueEnabled = true;
            await Task.Delay(DequeueStartDelay);
            while (DequeueEnabled)
            {
                while (!_messagesQueue.IsEmpty)
                {
                    if (_messagesQueue.TryDequeue(out var message))
                    {
                        // The flag is read and cleared before sending, so even a failed first send
                        // leaves later messages unflagged.
                        var isFirstRobotMessage = _isFirstRobotMessage;
                        _isFirstRobotMessage = false;
                        try
                        {
                            await _messagesManager.MakeAndSendRobotLogMessage(message, _launchGuid, isFirstRobotMessage, _contactDisplayName, DateTime.Now);
                        }
                        catch (Exception)
                        {
                            // A message that cannot be built or sent is skipped so the loop keeps running.
                        }
                    }

                    // A 200 ms pause follows each message, and the outer loop rechecks the queue
                    // every 200 ms while it is idle.
                    await Task.Delay(QueueItemsCountCheckDelay);
                }

                await Task.Delay(QueueItemsCountCheckDelay);
            }
        }
    }
}
