/*
 * Removes the items a scavenger algorithm picks, firing each item's removed callback with the
 * Scavenged reason before deleting it from the cache.
 */
using System.Collections.Generic;
using Aldavo.Cache.Scavenge;

namespace Aldavo.Cache
{
    public class ScavengerTask
    {
        Cache m_cache;
        IScavengerAlgorithm m_algorithm;

        public ScavengerTask(Cache cache, IScavengerAlgorithm algorithm)
        {
            m_cache = cache;
            m_algorithm = algorithm;
        }

        private void RemoveItems(Dictionary<string, CacheItem> items)
        {
            CacheItem scavengedItem, currentItem;
            foreach (KeyValuePair<string, CacheItem> kvp in items)
            {
                scavengedItem = kvp.Value;
                lock (Cache.locker)
                    m_cache.CacheData.TryGetValue(kvp.Key, out currentItem);
                // The candidates come from a snapshot. A key removed since then is skipped, and a
                // key re-added with a new item that has a different access time is kept.
                if (null != currentItem && scavengedItem.LastAccessedTime == currentItem.LastAccessedTime)
                {
                    kvp.Value.FireRemovedCallback(ECacheItemRemovedReason.Scavenged);
                    m_cache.Remove(kvp.Key);
                }
            }
        }

        public void DoScavenging()
        {
            Dictionary<string, CacheItem> itemsToBeRemoved = m_algorithm.GetItemsToBeRemoved();
            RemoveItems(itemsToBeRemoved);
        }
    }
}
