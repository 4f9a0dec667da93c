using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Aldavo.Cache.Storage
{
    /// <summary>
    /// One file holds several archives, keyed by archive key. This instance reads and replaces only
    /// its own key's archive.
    /// </summary>
    public class DownloadDiscStorage : BaseStorage
    {
        protected Dictionary<string, Dictionary<string, CacheItem>> m_archieve;

        private string m_FilePath = String.Empty;
         
        /// <summary>
        /// Creates a storage that keeps its archieves in the data file at the
        /// specified file path.
        /// </summary>
        /// <param name="filePath"></param>
        public DownloadDiscStorage(string filePath)
        {

            // Same default that ArchieveKey uses for null or empty.
            m_archieveKey = "defaultArchieveKey";            
            m_FilePath = filePath;
        }

        public void LoadArchieve()
        {
            FileStream stream = null;
            
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ArchieveBinder();
            try
            {
                stream = new FileStream(m_FilePath, FileMode.Open, FileAccess.Read);                
                // After this, m_archieve holds every archive in the file, not only this key's.
                m_archieve = (Dictionary<string, Dictionary<string, CacheItem>>)formatter.Deserialize(stream);
            }
            catch (FileNotFoundException)
            {
                // Empty file does not exist. Create a new data store.
            }
            catch (Exception)
            {
                // Some disk error occured: the archieves can't be read, so none may be written over.
                throw;
            }
            finally
            {
                // stream stays null when opening failed, so only an opened file is closed.
                if( null != stream )
                    stream.Close();
            }        
        }

        /// <summary>
        /// Load the archieves from the data file. 
        /// </summary>
        public override void Load()
        {
            // Clear the main cache data list.
            m_data = null;

            // A missing file leaves the archives unread, which gives an empty cache below.
            LoadArchieve();
            
            if( null != m_archieve )
                if (true == m_archieve.ContainsKey(this.m_archieveKey))
                    m_data = m_archieve[this.m_archieveKey];
            // No file or no entry under this key both give an empty dictionary, so m_data is never
            // null after Load.
            if(null == m_data)
                m_data = new Dictionary<string, CacheItem>();

            // the archieves are not needed now, so we discard them.
            m_archieve = null;
        }

        /// <summary>
        /// Serializes the current cache 
        /// </summary>
        public override void Flush()
        {
            // The file is read again first so the archives under other keys are written back
            // unchanged.
            LoadArchieve();

            if (null == m_archieve)
                m_archieve = new Dictionary<string, Dictionary<string, CacheItem>>();

            // Only this key's archive is replaced.
            if (true == m_archieve.ContainsKey(this.m_archieveKey))
                m_archieve[this.m_archieveKey] = m_data;
            else
                m_archieve.Add(this.m_archieveKey, m_data);
                
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ArchieveBinder();
            FileStream stream = null;

            try
            {
                // Write a copy first, so that a failed write leaves the data file as it was.
                stream = new FileStream(m_FilePath + ".tmp", FileMode.Create);
                formatter.Serialize(stream, m_archieve);
                stream.Close();
                // The data file is replaced only after the copy has been completely written.
                File.Move(m_FilePath + ".tmp", m_FilePath, true);
                // After a successful write, memory starts empty; the flushed items stay only in
                // the file until the next Load.
                m_data = new Dictionary<string, CacheItem>();
            }
            catch (Exception)
            {
                // Nothing was written over: the caller is told.
                throw;
            }
            finally
            {
                // After the explicit Close this one does nothing. It matters when Serialize
                // throws.
                if (null != stream)
                    stream.Close();
            }
        }
    }
}
