using System;
using System.Collections.Generic;
using System.Threading;

namespace Aldavo.Cache
{
    /// <summary>
    /// One consumer running HandleQueue hands each message to the listener in enqueue order, while
    /// any number of threads may enqueue.
    /// </summary>
    public class MessageQueue<T> where T : class
    {
        bool m_queueClosed;
        Queue<T> m_queue;        
        IQueueMessageListener m_msgHandler;
        ManualResetEvent m_queuedItemEvent;

        public MessageQueue( IQueueMessageListener listener )
        {
            m_msgHandler = listener;            
            m_queue = new Queue<T>();
            m_queuedItemEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Put messages on the queue for handling
        /// </summary>
        /// <param name="objMessage"></param>
        public void EnqueueMessage(T objMessage )
        {
            if (true == m_queueClosed)
                return;

            lock (this)
                m_queue.Enqueue(objMessage);
            // Signal that there are items on the queue
            try
            {
                // The event is set only after the item is queued, so a woken consumer always finds
                // it. After StopQueue the set throws ObjectDisposedException, which is ignored.
                m_queuedItemEvent.Set();
            }
            catch (ObjectDisposedException)
            {
            }

        }

        public void StopQueue()
        {
            // After this, EnqueueMessage drops its message. A consumer that next calls WaitOne
            // gets ObjectDisposedException, which ends HandleQueue.
            m_queuedItemEvent.Close();            

            m_queueClosed = true;
        }

        /// <summary>
        /// Process the messages in the queue
        /// </summary>
        public void HandleQueue()
        {
            try
            {
                while (true)
                {
                    // handle the queue
                    T currItem;

                    lock (this)
                    {
                        if (m_queue.Count > 0)
                            currItem = m_queue.Dequeue();
                        else
                            currItem = null;
                    }

                    if (null != currItem)
                    {
                        // The handler runs outside the lock, so producers are not blocked while a
                        // message is handled.
                        m_msgHandler.HandleQueueMessage(currItem);
                    }
                    else if (true == m_queueClosed )
                    {  
                        // No messages in the queue, and the queue is closed, so this
                        // queue is terminating.
                        return;
                    }
                    else
                    {   // No messages in the queue.  Wait for more messages to come in.                        
                        // Reset only if the queue is still empty under the lock. If a producer
                        // queued an item since the dequeue, it has set or will set the event, and
                        // resetting here would strand that message.
                        lock (this)
                            if (0 == m_queue.Count)
                                m_queuedItemEvent.Reset();

                        m_queuedItemEvent.WaitOne();                        
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // probably won't bother doing anything.
            }
        }
    }
}
