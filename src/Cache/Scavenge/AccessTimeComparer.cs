using System.Collections.Generic;

namespace Aldavo.Cache.Scavenge
{
    /// <summary>
    /// Custom comparer to sort cachedItems based on the last accessed time.
    /// </summary>
    public class AccessTimeComparer : Comparer<KeyValuePair<string, CacheItem>>
    {
        #region Comparer<KeyValuePair<string,CacheItem>> Members

        /// <summary>
        /// Sorts by ascending LastAccessedTime, so the least recently accessed item comes first.
        /// Equal times compare as 0.
        /// </summary>
        public override int Compare(KeyValuePair<string, CacheItem> X, KeyValuePair<string, CacheItem> Y)
        {
            if (X.Value.LastAccessedTime < Y.Value.LastAccessedTime)
                return ( -1 );
            else if( X.Value.LastAccessedTime == Y.Value.LastAccessedTime )
                return( 0 );
            return (1);

        }

        #endregion
    }
}
