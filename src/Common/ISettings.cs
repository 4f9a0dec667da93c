namespace Aldavo.Common
{
    /// <summary>
    /// Settings that a cache is created with. The library's caller hands them in.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Number of items past which the cache is scavenged.
        /// </summary>
        int CacheMaxItemCount
        {
            get;
        }

        /// <summary>
        /// Number of items that the cache keeps after scavenging.
        /// </summary>
        int CacheScavengingTarget
        {
            // CacheManagerFactory hands this to AccessTimeScavenger. The tests use a target of 2
            // with a maximum of 3.
            get;
        }

        /// <summary>
        /// Seconds between two polls for expired items.
        /// </summary>
        int CacheExpirationPollingFrequency
        {
            // CacheManagerFactory passes this unchanged to ExpirationPollTimer.StartPolling.
            get;
        }

        /// <summary>
        /// Path of the data file that holds the archieves.
        /// </summary>
        string CacheStoragePath
        {
            // One file holds archives under several keys, kept apart by archive key.
            get;
        }
    }
}
