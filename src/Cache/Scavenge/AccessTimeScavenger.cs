using System;
using System.Collections;
using System.Collections.Generic;

namespace Aldavo.Cache.Scavenge
{
    public class AccessTimeScavenger : BaseScavengerAlgorithm
    {

        /// <summary>
        /// Creates a scavenging algorithm that uses the last accessed time as the measure to rid the cache of stored items
        /// </summary>
        /// <param name="cache"></param>
        /// <param name="targetItemCount">The number of items that the cache should exist with after scavenging</param>
        public AccessTimeScavenger(Cache cache, int targetItemCount)
            : base(cache, targetItemCount)
        {

        }

        /// <summary>
        /// Scans the CacheData, and returns to expired items based on X least resently used. Resulting count is based on Target Count
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, CacheItem> GetItemsToBeRemoved()
        {
            ArrayList sortedList;
            // Snapshot under the lock; sorting and selection work on the copy.
            lock (Cache.locker)
                sortedList = new ArrayList(m_cache.CacheData);
            Dictionary<string, CacheItem> itemsToBeRemoved = new Dictionary<string, CacheItem>();

            sortedList.Sort(new AccessTimeComparer());
            // For example, 120 items with a target of 100 gives 20. At or below the target the
            // count is zero or negative, and nothing is picked.
            int iRemovalCount = sortedList.Count - m_targetCount;

            // Takes the entries with the oldest access first, from the sorted snapshot.
            for (int i = 0; i < iRemovalCount; i++)
            {
                KeyValuePair<string, CacheItem> item = (KeyValuePair<string, CacheItem>)sortedList[i];
                itemsToBeRemoved.Add(item.Key, item.Value);
            }

            // Only selects items; removing them is left to the caller.
            return itemsToBeRemoved;
        }
    }
}
