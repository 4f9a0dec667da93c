/*
 * Builds a Cache by hand over NullStorage, with a capacity policy of 10 and a scheduler that runs
 * an expiration task and an access-time scavenger with a target of 5. Items work in memory, but
 * after Flush and a second Initialize the cache is empty, so NullStorage kept nothing.
 */
using Aldavo.Cache.Scavenge;
using Aldavo.Cache.Storage;
using Xunit;

namespace Aldavo.Cache.Tests
{
    /// <summary>
    /// A Cache put together by hand over NullStorage.
    /// </summary>
    public class NullStorageCacheTests
    {
        [Fact]
        public void ACacheOverNullStorageWorksInMemoryAndKeepsNothing()
        {
            Cache cache = new Cache(new NullStorage(), new CacheCapacityScavengingPolicy(10));
            BackgroundScheduler scheduler = new BackgroundScheduler(new ExpirationTask(cache), new ScavengerTask(cache, new AccessTimeScavenger(cache, 5)));
            cache.Initialize(scheduler);

            CacheItem item = new CacheItem();
            item.Key = "a";
            item.Value = 1;
            cache.Add(item);
            Assert.Equal(1, cache.Count);
            Assert.Equal(1, cache.Get("a").Value);

            cache.Flush();
            cache.Initialize(scheduler);
            Assert.Equal(0, cache.Count);
            Assert.Null(cache.Get("a"));
            // The scheduler was started by Initialize, so it is closed to end its work.
            scheduler.CloseSceduler();
        }
    }
}
