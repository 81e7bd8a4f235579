/*
 * Base for the polling message queues. It holds the contact name, the shared MessagesManager and
 * the DequeueEnabled flag that derived loops set and clear.
 */
using System.Collections.Concurrent;
using Runner.Core.Statuses;
using System.Threading.Tasks;

namespace Runner.Core.Models.Messages.MessagesManagement.MessagesQueue
{
    public abstract class MessagesQueueBase : IMessagesQueue 
    {
        protected string _contactDisplayName;
        protected readonly MessagesManager _messagesManager;
        
        /// <summary>
        /// Both delays are in milliseconds: one pause before a loop starts or after it stops, and
        /// one interval between queue checks.
        /// </summary>
        protected static readonly int DequeueStartDelay = 300;
        protected static readonly int QueueItemsCountCheckDelay = 200;
        
        protected MessagesQueueBase(string contactDisplayName, MessagesManager messagesManager)
        {
            _contactDisplayName = contactDisplayName;
            _messagesManager = messagesManager;
        }

        public abstract void Enqueue(object messageData);
        public abstract void StartDequeueMessages();

        public abstract Task FinishDequeueMessages();

        public bool DequeueEnabled { get; protected set; }
        
    }
}
