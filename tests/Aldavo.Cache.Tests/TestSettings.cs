/*
 * Settings for the tests' CacheManagerFactory calls, with the storage path, item limit and
 * scavenging target set through the constructor. Polling is fixed at one second, so expiration
 * tests finish within a few seconds.
 */
using Aldavo.Common;

namespace Aldavo.Cache.Tests
{
    /// <summary>
    /// Settings handed to CacheManagerFactory by the tests: polled every second.
    /// </summary>
    public class TestSettings : ISettings
    {
        string m_storagePath;
        int m_maxItemCount;
        int m_scavengingTarget;

        public TestSettings(string storagePath, int maxItemCount, int scavengingTarget)
        {
            m_storagePath = storagePath;
            m_maxItemCount = maxItemCount;
            m_scavengingTarget = scavengingTarget;
        }

        public int CacheMaxItemCount
        {
            get { return m_maxItemCount; }
        }

        public int CacheScavengingTarget
        {
            get { return m_scavengingTarget; }
        }

        public int CacheExpirationPollingFrequency
        {
            // One second, which is shorter than the 1.5-second wait in
            // CacheRunDownStopsThePolling.
            get { return 1; }
        }

        public string CacheStoragePath
        {
            get { return m_storagePath; }
        }
    }
}
