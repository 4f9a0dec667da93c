/*
 * Keeps the stored cache items in an in-memory dictionary keyed by item key; subclasses decide how
 * Load fills it and what Flush does with it.
 */
using System;
using System.Collections.Generic;

namespace Aldavo.Cache.Storage
{
    public abstract class BaseStorage : IStorage
    {
        protected string m_archieveKey = string.Empty;
        
        /// <summary>
        /// Null until a subclass's Load assigns it; Add, Remove, Clean, Count and Get all
        /// dereference it.
        /// </summary>
        protected Dictionary<string, CacheItem> m_data;

        public abstract void Load();
        public abstract void Flush();
 
        public void Add(CacheItem item)
        {
            if (null != item)
            {
                // Adding a key that already exists replaces the stored item instead of throwing.
                if (true == m_data.ContainsKey(item.Key))
                    m_data[item.Key] = item;
                else
                    m_data.Add(item.Key, item);
            }
            else
                throw (new ArgumentException());
        }

        public void Remove( string Key )
        {
            m_data.Remove(Key);
        }

        public void Clean()
        {
            m_data.Clear();
        }

        public int Count
        {
            get { return m_data.Count;  }
        }

        public Dictionary<string, CacheItem> LoadedData
        {
            get { return m_data; }
        }

        public CacheItem Get(string Key)
        {
            // A missing key yields null instead of the dictionary's exception.
            if (true == m_data.ContainsKey(Key))
                return m_data[Key];
            else
                return null;
        }


        #region IStorage Members

        public string ArchieveKey
        {
            get
            {
                return this.m_archieveKey;
            }
            set
            {
                // A null or empty key falls back to the shared default archive name.
                if (null == value || String.Empty == value)
                    m_archieveKey = "defaultArchieveKey";
                else
                    m_archieveKey = value;
            }
        }

        #endregion
    }
}
