/*
 * Runs cache maintenance on one background thread. Callers post scheduler messages into a
 * MessageQueue, and the thread started through Run drains it, passing each message to
 * HandleQueueMessage. That method calls the expiration task or the scavenger task, or stops the
 * queue. Because every request goes through this one queue, expiration and scavenging runs never
 * overlap and are handled in the order they were posted.
 */
namespace Aldavo.Cache
{
    public class BackgroundScheduler : Aldavo.Common.AbstractRunnable, IQueueMessageListener
    {
        ExpirationTask      m_expirationTask;
        ScavengerTask       m_scavengerTask;        
        MessageQueue<ScedulerMessageItem> m_queue;
        
        public BackgroundScheduler( ExpirationTask expirationTask, ScavengerTask scavengerTask )
        {
            this.m_expirationTask = expirationTask;
            this.m_scavengerTask = scavengerTask;
            // The scheduler passes itself as the listener, so each message dequeued on the worker
            // thread comes back to HandleQueueMessage.
            m_queue = new MessageQueue<ScedulerMessageItem>(this);
        }

        private void SendMessage(EScedulerMessage message)
        {
            ScedulerMessageItem messageItem = new ScedulerMessageItem(message);
            m_queue.EnqueueMessage(messageItem);
        }

        public void CloseSceduler()
        {
            SendMessage(EScedulerMessage.Rundown);
        }

        public void DoExpirations()
        {
            SendMessage(EScedulerMessage.DoExpirations);
        }

        public void StartScavenging()
        {
            SendMessage(EScedulerMessage.DoScavenging);
        }
     
        /// <summary>
        /// Start up task object on a different thred
        /// </summary>
        protected override void Run()
        {
            // Sets the base class's start event, then blocks in HandleQueue, processing messages
            // until the queue is stopped and empty.
            m_startEvent.Set();

            m_queue.HandleQueue();
        }

        #region ThreadScheduler Members
        /// <summary>
        /// Timer handler. Queues a request to check the cache items for expiration.
        /// </summary>
        /// <param name="obj"></param>
        public void ExpirationCheckTimeout(object obj)
        {
            // Queues a request to handle expirations.
            DoExpirations();
        }
        #endregion

        #region IQueueMessageListener Members

        public void HandleQueueMessage(object objMessage)
        {
            if (objMessage == null)
                return;

            ScedulerMessageItem item = (ScedulerMessageItem)objMessage;
            switch (item.Message)
            {
                case EScedulerMessage.DoExpirations:
                    m_expirationTask.DoExpirations();
                    break;

                case EScedulerMessage.DoScavenging:
                    m_scavengerTask.DoScavenging();
                    break;

                case EScedulerMessage.Rundown:
                    // Messages already queued are still handled after this; HandleQueue returns
                    // once the queue is empty, and messages posted later are dropped.
                    m_queue.StopQueue();
                    break;
            }
        }
        #endregion
    }
}
