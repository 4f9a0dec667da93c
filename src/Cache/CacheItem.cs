using System;
using System.Collections.Generic;
using Aldavo.Cache.Expiration;

namespace Aldavo.Cache
{
    /// <summary>
    /// Serialized into the disc archive with its key, value, access time and expirations.
    /// </summary>
    [Serializable]
    public class CacheItem
    {
        private string m_Key = string.Empty;
        private object m_value;
        
        /// <summary>
        /// Compared by AccessTimeComparer; CacheManager sets it from DateTime.Now.ToFileTimeUtc().
        /// </summary>
        long m_lastAccessedTime;
        List<ICacheItemExpiration> m_Expirations;
        /// <summary>
        /// Delegates are not written, so an item read back from the archive has no removal
        /// callback.
        /// </summary>
        [NonSerialized]
        CacheItemRemovedCallback m_OnRemoved;

        public event CacheItemRemovedCallback OnItemRemoved
        {
            add { m_OnRemoved += value; }
            remove { m_OnRemoved -= value; }
        }
        /// <summary>
        /// Execute the callback delegate for this CacheItem.
        /// </summary>
        /// <param name="reason"></param>
        public void FireRemovedCallback(ECacheItemRemovedReason reason)
        {
            // With no subscriber, nothing is called.
            if (null != m_OnRemoved)
                this.m_OnRemoved(this.Key, this.Value, reason);
        }

        /// <summary>
        /// Check the defined expiration polcies of this cache item.
        /// </summary>
        /// <returns></returns>
        public bool HasExpired()
        {
            // A null list means no policy can expire the item.
            if (null != m_Expirations)
            {
                // Any single expired policy is enough. An empty list never expires.
                foreach (ICacheItemExpiration expires in m_Expirations)
                {
                    if (true == expires.HasExpired())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Timestamp when this item was last accessed.
        /// </summary>
        public long LastAccessedTime
        {
            get { return m_lastAccessedTime; }
            set { m_lastAccessedTime = value; }
        }

        /// <summary>
        /// List of expiration policies to govern the expiration this cache item.
        /// </summary>
        public List<ICacheItemExpiration> Expirations
        {
            get { return m_Expirations; }
            set { m_Expirations = value; }
        }

        /// <summary>
        /// The object data that is being cached.
        /// </summary>
        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Key identifier-property for this cache item.
        /// </summary>
        public string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }
    }
}
