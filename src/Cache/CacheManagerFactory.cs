/*
 * Builds a working cache from settings. Storage and the scavenging policy go into the Cache, and
 * the expiration and scavenger tasks share that Cache. The scheduler wraps both tasks, and the
 * cache is initialized before the poll timer starts posting expiration requests to the scheduler.
 */
using Aldavo.Cache.Scavenge;
using Aldavo.Cache.Storage;

using Aldavo.Common;

namespace Aldavo.Cache
{
    public class CacheManagerFactory
    {
        public static CacheManager CreateCacheManager( ISettings settings, string archieveKey )
        {
            IScavengingPolicy scavPolicy = ScavengeFactory.GetScavengingPolicy(settings);

            IStorage storage = StorageFactory.GetStorage( settings );
            storage.ArchieveKey = archieveKey;

            Cache theCache = new Cache(storage, scavPolicy );

            ExpirationPollTimer theExpirationPollTimer = new ExpirationPollTimer();
            ExpirationTask theExpTask = CacheManagerFactory.CreateExpirationTask(theCache);
            IScavengerAlgorithm theAlgorithm = new AccessTimeScavenger(theCache, settings.CacheScavengingTarget);
            ScavengerTask theScavengerTask = new ScavengerTask(theCache, theAlgorithm);

            BackgroundScheduler sched = new BackgroundScheduler(theExpTask, theScavengerTask);
            
            // Loads the stored items and starts the scheduler thread; the timer started next fires
            // at once, because its due time is zero.
            theCache.Initialize(sched);

            // The polling frequency setting is in seconds; ExpirationPollTimer multiplies it by
            // 1000 to get the timer period.
            theExpirationPollTimer.StartPolling(new System.Threading.TimerCallback(sched.ExpirationCheckTimeout), settings.CacheExpirationPollingFrequency);

            CacheManager cacheMgr = new CacheManager(theCache, sched, theExpirationPollTimer);
            return cacheMgr;
        }

        public static IScavengingPolicy CreateScavengerPolicy( string settingName )
        {
            return new CacheCapacityScavengingPolicy(30);
        }

        public static ExpirationTask CreateExpirationTask( Cache cache )
        {
            return new ExpirationTask(cache);
        }
    }
}
