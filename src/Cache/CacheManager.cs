/*
 * Wraps a Cache, its BackgroundScheduler and the expiration poll timer behind a key-and-value API.
 * Add builds a CacheItem stamped with the current time and passes it to the cache. Get returns the
 * stored item's Value, or null when the key is absent. CacheRunDown stops the timer and then posts
 * the rundown message.
 */
using System;
using System.Collections.Generic;
using Aldavo.Cache.Expiration;

namespace Aldavo.Cache
{
    public class CacheManager
    {
        internal Cache m_cache;        
        BackgroundScheduler m_scheduler;
        ExpirationPollTimer m_timer;

        public CacheManager( Cache cache, BackgroundScheduler scheduler, ExpirationPollTimer timer)
        {
            m_cache = cache;            
            m_scheduler = scheduler;
            m_timer = timer;
        }

        public void Flush()
        {
            m_cache.Flush();
        }

        public void CacheRunDown()
        {
            m_timer.StopPolling();
            m_scheduler.CloseSceduler();
        }

        public void StartCache()
        {
            // Reloads the items from storage into the cache and starts the scheduler thread.
            m_cache.Initialize(m_scheduler);
        }

        public void Add(string key, object data)
        {
            // Null data or an empty key throws ArgumentException here, while the overload with
            // expirations returns silently for the same input.
            if ( null == data || key == String.Empty)
                throw (new ArgumentException());
            CacheItem cItem = this.CreateCacheItem(key, data, null, null);
            m_cache.Add(cItem);
        }

        private CacheItem CreateCacheItem(string Key, object data, List<ICacheItemExpiration > expirations, CacheItemRemovedCallback callBack )
        {
            CacheItem cItem = new CacheItem();
            cItem.Key = Key;
            cItem.Value = data;
            cItem.Expirations = expirations;
            // Stored as a UTC file time; the scavenger sorts items by this value to find the least
            // recently used ones.
            cItem.LastAccessedTime = DateTime.Now.ToFileTimeUtc();
            // Adding a null callback leaves the event empty, so FireRemovedCallback does nothing
            // for such items.
            cItem.OnItemRemoved += callBack;
            return cItem;        
        }
        
        public int CacheSize
        {
            get { return m_cache.CacheData.Count; }
        }

        public void Add(string key, object data, List<ICacheItemExpiration> expirationPolicies, CacheItemRemovedCallback callBack)
        {
            if (null == data || key == String.Empty)
                return;
            CacheItem cItem = this.CreateCacheItem(key, data, expirationPolicies, callBack);
            m_cache.Add(cItem);
        }

        public object Get(string key)
        {
            object cachedObject = null;
            CacheItem item = m_cache.Get(key);
            if (null != item)
                cachedObject = item.Value;

            return cachedObject;
        }

        public void Remove(string key)
        {
            m_cache.Remove(key);
        }

        public void CleanCache()
        {
            m_cache.Clean();
        }
    }
}
