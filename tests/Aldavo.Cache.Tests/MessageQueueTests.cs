/*
 * Feeds MessageQueue<string> from several threads, with this class as the listener that counts
 * handled messages. StartQueue runs HandleQueue on its own consumer thread. One test has two
 * producers enqueue 20000 messages each and expects all 40000 handled. The other sends one message
 * at a time and waits for each to be handled, so the consumer goes idle between messages and each
 * enqueue must wake it.
 */
using System;
using System.Threading;
using Xunit;

namespace Aldavo.Cache.Tests
{
    /// <summary>
    /// The scheduler's queue, fed from several threads as the timer and the callers feed it.
    /// </summary>
    public class MessageQueueTests : IQueueMessageListener
    {
        int m_handled;

        void IQueueMessageListener.HandleQueueMessage(object objMessage)
        {
            // The count is raised on the consumer thread and read on the test thread, so it is
            // incremented atomically and read with Volatile.Read.
            Interlocked.Increment(ref m_handled);
        }

        MessageQueue<string> StartQueue()
        {
            MessageQueue<string> queue = new MessageQueue<string>(this);
            Thread consumer = new Thread(queue.HandleQueue);
            // A background thread lets the process exit if a failed assertion skips StopQueue.
            consumer.IsBackground = true;
            consumer.Start();
            return queue;
        }

        [Fact]
        public void EveryMessageFromSeveralThreadsIsHandled()
        {
            MessageQueue<string> queue = StartQueue();

            Thread[] producers = new Thread[2];
            for (int i = 0; i < producers.Length; i++)
            {
                producers[i] = new Thread(() =>
                {
                    for (int n = 0; n < 20000; n++)
                    {
                        queue.EnqueueMessage("message");
                        // Yielding every 100 messages makes the two producers interleave more
                        // often.
                        if (0 == n % 100)
                            Thread.Sleep(0);
                    }
                });
                producers[i].Start();
            }
            foreach (Thread producer in producers)
                producer.Join();

            DateTime deadline = DateTime.Now.AddSeconds(5);
            while (40000 != Volatile.Read(ref m_handled) && DateTime.Now < deadline)
                Thread.Sleep(20);
            Assert.Equal(40000, Volatile.Read(ref m_handled));
            queue.StopQueue();
        }

        [Fact]
        public void AMessageEnqueuedAsTheQueueFallsIdleIsHandled()
        {
            MessageQueue<string> queue = StartQueue();

            for (int n = 1; n <= 100000; n++)
            {
                queue.EnqueueMessage("message");
                // Each message gets one second. A message the idle consumer missed leaves the
                // count at n - 1 and fails the assertion.
                DateTime deadline = DateTime.Now.AddSeconds(1);
                while (n != Volatile.Read(ref m_handled) && DateTime.Now < deadline)
                    Thread.SpinWait(1);
                Assert.Equal(n, Volatile.Read(ref m_handled));
            }
            queue.StopQueue();
        }
    }
}
