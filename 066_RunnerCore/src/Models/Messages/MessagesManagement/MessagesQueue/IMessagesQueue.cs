/*
 * Queue contract that takes untyped message data; dequeuing is started synchronously and finished
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Runner.Core.Models.Messages.MessagesManagement.MessagesQueue;

public interface IMessagesQueue
{
    public void Enqueue(object messageData);
    void StartDequeueMessages();
    Task FinishDequeueMessages();
    bool DequeueEnabled { get; }

}
