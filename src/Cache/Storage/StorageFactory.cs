/*
 * Returns disk storage at the configured CacheStoragePath whatever else the settings hold.
 */
using Aldavo.Common;

namespace Aldavo.Cache.Storage

{
    public class StorageFactory
    {

        public static IStorage GetStorage( ISettings settings)
        {
            return new DownloadDiscStorage( settings.CacheStoragePath );
        }
    }
}
