/*
 * Queues whole messages for one custom contact and sends them one at a time to that contact's chat
 * and history. StartDequeueMessages launches the polling loop without awaiting it.
 * FinishDequeueMessages waits for the queue to drain and then stops the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Runner.Core.Models.Messages.MessagesManagement.MessagesQueue
{
    public class CustomContactMessagesQueue : MessagesQueueBase
    {
        protected readonly ConcurrentQueue<IMessage> _messagesQueue;
        
        public Guid CustomContactGuid { get; private set; }

        public CustomContactMessagesQueue(string contactDisplayName, MessagesManager messagesManager, Guid customContactGuid) : base(contactDisplayName, messagesManager)
        {
            CustomContactGuid = customContactGuid;
            _messagesQueue = new ConcurrentQueue<IMessage>();
        }

        /// <summary>
        /// Anything that is not an IMessage is dropped without notice.
        /// </summary>
        public override void Enqueue(object messageData)
        {
            if (messageData is IMessage message)
                _messagesQueue.Enqueue(message);
        }

        public override void StartDequeueMessages()
        {
            DequeueMessages();
        }

        public override async Task FinishDequeueMessages()
        {
            // An empty queue means every item has been taken, and that can happen while the last
            // send is still running.
            while (!_messagesQueue.IsEmpty)
                await Task.Delay(QueueItemsCountCheckDelay);

            DequeueEnabled = false;
            await Task.Delay(DequeueStartDelay);
        }
        
        private async Task DequeueMessages()
        {
            DequeueEnabled = true;
            await Task.Delay(DequeueStartDelay);
            try
            {
                while (DequeueEnabled)
                {
                    while (!_messagesQueue.IsEmpty)
                    {
                        if (_messagesQueue.TryDequeue(out var message))
                        {
                            try
                            {
                                // A failed send is swallowed, so the loop goes on with the next
                                // message.
                                await _messagesManager.MessagesSender.SendMessageForChatAndHistory(message, CustomContactGuid, true);
                            }
                            catch (Exception) { }
                        }

                        // Each message is followed by a 200 ms pause, so five queued messages take
                        // at least a second.
                        await Task.Delay(QueueItemsCountCheckDelay);

                    }

                    await Task.Delay(QueueItemsCountCheckDelay);
                }
            }
            catch (Exception ex) { }
        }
    }
}
