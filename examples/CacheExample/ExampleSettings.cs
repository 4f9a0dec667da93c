using Aldavo.Common;

namespace CacheExample
{
    /// <summary>
    /// The example's cache settings: at most four items, scavenged down to two,
    /// polled for expirations every second.
    /// </summary>
    public class ExampleSettings : ISettings
    {
        string m_storagePath;

        public ExampleSettings(string storagePath)
        {
            m_storagePath = storagePath;
        }

        public int CacheMaxItemCount
        {
            get { return 4; }
        }

        public int CacheScavengingTarget
        {
            get { return 2; }
        }

        public int CacheExpirationPollingFrequency
        {
            get { return 1; }
        }

        public string CacheStoragePath
        {
            get { return m_storagePath; }
        }
    }
}
