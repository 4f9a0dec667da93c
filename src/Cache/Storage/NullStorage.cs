/*
 * Storage that keeps nothing: Load starts an empty dictionary, and Flush throws away its contents.
 */
using System.Collections.Generic;

namespace Aldavo.Cache.Storage
{
    public class NullStorage : BaseStorage
    {
        public override void Load()
        {
            m_data = new Dictionary<string, CacheItem>();
        }

        public override void Flush() { m_data.Clear(); }
    }
}
