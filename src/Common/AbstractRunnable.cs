using System.Threading;

namespace Aldavo.Common
{
    /// <summary>
    /// Base class for an object that does its work on a background thread of its own.
    /// </summary>
    public abstract class AbstractRunnable
    {
        /// <summary>
        /// Set by Run() once it is running.
        /// </summary>
        protected ManualResetEvent m_startEvent = new ManualResetEvent(false);

        Thread m_thread;

        /// <summary>
        /// Runs Run() on a background thread and returns once it has started.
        /// A runnable whose thread is already started is not started again.
        /// </summary>
        public void Start()
        {
            if (null != m_thread)
                return;

            m_thread = new Thread(new ThreadStart(Run));
            // The thread is a background thread, so a Run loop never keeps the process alive at
            // exit.
            m_thread.IsBackground = true;
            m_thread.Start();
            // This blocks until Run sets m_startEvent. A Run that never sets it leaves Start
            // waiting forever.
            m_startEvent.WaitOne();
        }

        /// <summary>
        /// The work done on the background thread.
        /// </summary>
        protected abstract void Run();
    }
}
