/*
 * Builds a capacity policy that asks for scavenging once the cache holds more than
 * CacheMaxItemCount items.
 */
using Aldavo.Common;

namespace Aldavo.Cache.Scavenge
{
    public class ScavengeFactory
    {
        public static IScavengingPolicy GetScavengingPolicy( ISettings settings)
        {
            return new CacheCapacityScavengingPolicy(settings.CacheMaxItemCount);
        }
    }
}
