using System.Collections.Generic;

namespace Aldavo.Cache
{
    /// <summary>
    /// Interface defines the operations available for CacheItem Data
    /// </summary>
    public interface ICacheOperation
    {
        void Add(CacheItem item);
        void Remove( string Key );
        CacheItem Get(string Key);
        int Count
        {
            get;
        }
        void Clean();
    }

    /// <summary>
    ///  Loaded cacheitems stored as an archieve in persistent storage.
    /// </summary>
    public interface IStorage : ICacheOperation
    {
        void Load();        
        void Flush();
        /// <summary>
        /// BaseStorage returns its live dictionary, not a copy.
        /// </summary>
        Dictionary<string, CacheItem> LoadedData
        { get; }

        /// <summary>
        /// Selects which archive in the store is read and written. BaseStorage turns null or empty
        /// into a default key.
        /// </summary>
        string ArchieveKey
        {
            get;
            set;
        }
    }

}
