using System;
using System.Collections.Generic;
using Aldavo.Cache.Scavenge;

namespace Aldavo.Cache
{
    /// <summary>
    /// Items live in m_cacheData and every add and remove is mirrored into storage. The static
    /// locker guards both stores, and ScavengerTask takes it too when it reads CacheData.
    /// </summary>
    public class Cache : ICacheOperation
    {
        /// <summary>
        /// This is static, so every Cache in the process shares one lock.
        /// </summary>
        internal readonly static object locker = new object();

        private IStorage m_storage;
        
        private IScavengingPolicy m_scavengingPolicy;
        private BackgroundScheduler m_scheduler;

        Dictionary<string, CacheItem> m_cacheData;

        /// <summary>
        /// Creates a Cache with a set Storage and Scavenging policy. The cache uses
        /// this object to determine when and how to stave it self
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="scavengingPolicy"></param>
        public Cache(IStorage storage, IScavengingPolicy scavengingPolicy )
        {
            m_storage = storage;
            m_scavengingPolicy = scavengingPolicy;            
        }

        /// <summary>
        /// Cache data
        /// </summary>
        internal Dictionary<string, CacheItem> CacheData
        {
            get { return m_cacheData; }
            set { m_cacheData = value; }
        }

        /// <summary>
        /// Primes the Cache with data
        /// </summary>
        public void Initialize( BackgroundScheduler scheduler)
        {
            m_scheduler = scheduler;
            m_storage.Load();

            // This is a new dictionary, but it holds the same CacheItem objects as storage.
            // Removing a key here does not remove it from LoadedData.
            m_cacheData = new Dictionary<string, CacheItem>(m_storage.LoadedData);
            // m_cacheData stays null until Initialize runs, so every other member throws before
            // then.
            m_scheduler.Start();
        }

        /// <summary>
        /// Flush clears the cache.
        /// </summary>
        public void Flush()
        {
            lock (locker)
            {
                // Storage is flushed before memory is cleared. A flush that throws leaves the
                // items in memory, which AFailedFlushLeavesTheFileAndTheItemsAsTheyWere expects.
                this.m_storage.Flush();
                this.m_cacheData.Clear();
            }
        }

        /// <summary>
        /// Adds an item to the Cache with a key. If the key already containst an
        /// item, the item is overwritten. If the Cache meets its scavenge policy
        /// it prompts an offline scavenge from the scevanger class.
        /// </summary>
        /// <param name="item"></param>
        public void Add(CacheItem item)
        {
            if (null == item)
            {
                throw (new ArgumentException());
            }

            // Both stores change under one lock. The scavenging check below runs after the lock is
            // released.
            lock (locker)
            {
                m_storage.Add(item);
                // Re-adding a key replaces the old item rather than throwing.
                if (m_cacheData.ContainsKey(item.Key))
                    m_cacheData[item.Key] = item;
                else
                    m_cacheData.Add(item.Key, item);
            }

            // If we need to scavenge, prompt an offline scavenge from the scavenger.
            if (true == m_scavengingPolicy.IsScavengingNeeded(this))
            {
                // Signal to scavenge
                m_scheduler.StartScavenging();
            }
        }

        /// <summary>
        /// Returns an item in the cache with a specific key. Returns null if item
        /// is not in the cache.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public CacheItem Get(string key) 
        {
            long nLastAccessedTime = 0;
            CacheItem item = null;
            lock (locker)
            {
                if (m_cacheData.ContainsKey(key))
                {
                    // One stamp goes to both copies. ScavengerTask then sees a changed
                    // LastAccessedTime whenever a Get came in after its pick.
                    nLastAccessedTime = DateTime.Now.ToFileTimeUtc();                

                    m_cacheData[key].LastAccessedTime = nLastAccessedTime;
                    // LoadedData is indexed without a check, so any key found in memory must also
                    // be in LoadedData.
                    m_storage.LoadedData[key].LastAccessedTime = nLastAccessedTime;

                    item = m_storage.LoadedData[key];
                }
            }

            return item;
        }

        /// <summary>
        /// Removes an item from the cache syncronously.
        /// Modeled after the MS Enterprise Libary cache design
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            lock (locker)
            {
                // Removing an absent key leaves the dictionary as it was.
                m_cacheData.Remove(key);
                m_storage.Remove(key);
            }
        }

        /// <summary>
        /// Count of cache items
        /// </summary>
        public int Count
        {
            get { return m_cacheData.Count; }
        }

        /// <summary>
        /// Cleans out the cache.
        /// </summary>
        public void Clean()
        {
            lock (locker)
            {
                // Unlike Flush, Clean cleans storage before flushing it. A new manager over the
                // same key then loads nothing.
                m_cacheData.Clear();
                m_storage.Clean();
                m_storage.Flush();
            }
        }
    }
}
