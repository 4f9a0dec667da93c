namespace Aldavo.Cache
{
    public class ExpirationPollTimer
    {
        System.Threading.Timer m_timer;

        public void StartPolling( System.Threading.TimerCallback callback , int PollRateInSeconds)
        {
            // A due time of 0 fires at once, then every period. For example, 30 seconds gives
            // 30000 ms.
            m_timer = new System.Threading.Timer(callback, null, 0, PollRateInSeconds * 1000);
        }

        public void StopPolling()
        {
            // If the timer object has not been created, the timer has not been started yet.
            if (m_timer != null)
                m_timer.Dispose();
        }
    }
}
