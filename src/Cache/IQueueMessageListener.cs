/*
 * Receives each message a MessageQueue dequeues, on the thread running HandleQueue.
 */
namespace Aldavo.Cache
{
    public interface IQueueMessageListener
    {
        void HandleQueueMessage(object objMessage);
    }
}
