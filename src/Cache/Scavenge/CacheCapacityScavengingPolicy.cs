using System;

namespace Aldavo.Cache.Scavenge
{
    /// <summary>
    ///  Policy class to determine when the cache should scavenge 
    ///  itso stored through the system.
    /// </summary>
    public class CacheCapacityScavengingPolicy : IScavengingPolicy
    {
        int m_maximumItemsAllowedBeforeScavenging;

        public CacheCapacityScavengingPolicy(int maximumItemsAllowedBeforeScavenging)
        {
            m_maximumItemsAllowedBeforeScavenging = maximumItemsAllowedBeforeScavenging;
        }

        public bool IsScavengingNeeded(Cache cache)
        {
            // Triggers only when strictly over the maximum: with 100 allowed, 100 items do not
            // scavenge and 101 do.
            if (m_maximumItemsAllowedBeforeScavenging < cache.CacheData.Count)
                return (true);
            else
                return (false);
        }
    }
}
