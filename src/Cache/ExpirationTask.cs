using System.Collections.Generic;

namespace Aldavo.Cache
{
    public class ExpirationTask
    {
        Cache m_cache;

        public ExpirationTask(Aldavo.Cache.Cache cache)
        {
            this.m_cache = cache;
        }

        public void DoExpirations()
        {
            Dictionary<string, CacheItem> items;
            // The copy is taken under the lock so items can be removed from the cache while
            // looping over it.
            lock (Cache.locker)
                items = new Dictionary<string, CacheItem>(m_cache.CacheData);
            // Loop through all cache items. Send a notification if cacheitem has expired and then remove the item.
            foreach (KeyValuePair<string, CacheItem> kvp in items)
            {
                if (true == kvp.Value.HasExpired())
                {
                    // The callback runs while the item is still in the cache.
                    kvp.Value.FireRemovedCallback(ECacheItemRemovedReason.Expired);
                    m_cache.Remove(kvp.Key);
                }
            }
        }

        
    }
}
