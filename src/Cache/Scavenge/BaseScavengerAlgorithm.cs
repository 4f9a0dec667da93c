/*
 * Holds the cache and the target item count that concrete scavengers use to choose which items to
 * remove.
 */
using System.Collections.Generic;
using Aldavo.Cache;

namespace Aldavo.Cache.Scavenge
{
    public abstract class BaseScavengerAlgorithm : IScavengerAlgorithm
    {
        protected Cache m_cache;
        /// <summary>
        /// AccessTimeScavenger removes the cache count minus this many items.
        /// </summary>
        protected int m_targetCount;

        

        public abstract Dictionary<string, CacheItem> GetItemsToBeRemoved();

        // constructor
        public BaseScavengerAlgorithm(Cache cache, int targetItemCount)
        {
            m_targetCount = targetItemCount;
            m_cache = cache;
        }
    }


}
