using System.Collections.Generic;

namespace Aldavo.Cache.Scavenge
{
    /// <summary>
    /// ScavengerTask collections and expires items based on different policies
    /// </summary>
    public interface IScavengerAlgorithm
    {
        /// <summary>
        /// Keyed like the cache. An empty result means nothing is removed.
        /// </summary>
        Dictionary<string, CacheItem> GetItemsToBeRemoved();

    }
}
