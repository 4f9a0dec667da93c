/*
 * Handler signature that a CacheItem calls with its key, its value and the reason it was removed.
 */
using System;

namespace Aldavo.Cache
{
    [Serializable]
    public delegate void CacheItemRemovedCallback( string key, object cacheObject, ECacheItemRemovedReason reason);


}
