/*
 * Runs the cache's jobs through managers that CacheManagerFactory builds over one temporary
 * archive file. xUnit creates a new instance for each test, so each test gets its own file path.
 * Create records every manager it makes so that Dispose can call CacheRunDown on each one and then
 * delete the file. OnRemoved collects "key:reason" strings from removal callbacks. Because
 * expiration and scavenging happen in the background, tests call WaitFor until the cache reaches
 * the expected size and then assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Aldavo.Cache.Expiration;
using Xunit;

namespace Aldavo.Cache.Tests
{
    /// <summary>
    /// The cache's jobs through managers that CacheManagerFactory puts together over one archive file.
    /// </summary>
    public class CacheManagerTests : IDisposable
    {
        /// <summary>
        /// A new Guid makes the path unique to this instance, so tests never share or inherit a
        /// file.
        /// </summary>
        string m_path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".bin");
        List<CacheManager> m_managers = new List<CacheManager>();
        List<string> m_removed = new List<string>();

        CacheManager Create(string archieveKey, int maxItemCount = 100, int scavengingTarget = 50)
        {
            // The default limits of 100 and 50 keep scavenging out of tests that pass no smaller
            // values, and TestSettings polls once a second.
            CacheManager manager = CacheManagerFactory.CreateCacheManager(new TestSettings(m_path, maxItemCount, scavengingTarget), archieveKey);
            m_managers.Add(manager);
            return manager;
        }

        void OnRemoved(string key, object cacheObject, ECacheItemRemovedReason reason)
        {
            // Callbacks can arrive from the cache's background thread while the test thread reads
            // the list, so both sides lock it.
            lock (m_removed)
                m_removed.Add(key + ":" + reason);
        }

        string[] Removed()
        {
            lock (m_removed)
            {
                // Sorting makes the assertions independent of the order in which items were
                // removed.
                m_removed.Sort();
                return m_removed.ToArray();
            }
        }

        static List<ICacheItemExpiration> Expiring(ICacheItemExpiration expiration)
        {
            return new List<ICacheItemExpiration> { expiration };
        }

        static void WaitFor(Func<bool> condition)
        {
            // At the deadline WaitFor returns without failing, and the assertion that follows
            // reports the failure.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(20);
        }

        public void Dispose()
        {
            foreach (CacheManager manager in m_managers)
                manager.CacheRunDown();
            // File.Delete does nothing when the file is absent, so tests that never flush still
            // clean up without error.
            File.Delete(m_path);
            File.Delete(m_path + ".tmp");
        }

        [Fact]
        public void CreateLoadsTheKeysArchiveAndPollsForExpirations()
        {
            CacheManager first = Create("k");
            // "soon" is due two seconds from now, so the second manager loads it before it
            // expires. The once-a-second poll then drops it.
            first.Add("soon", "gone", Expiring(new AbsoluteTime(DateTime.Now.AddSeconds(2))), null);
            first.Add("kept", "here");
            first.Flush();

            CacheManager second = Create("k");
            Assert.Equal(2, second.CacheSize);
            WaitFor(() => second.CacheSize == 1);
            Assert.Null(second.Get("soon"));
            Assert.Equal("here", second.Get("kept"));
        }

        [Fact]
        public void AddGetRemoveAndCacheSize()
        {
            CacheManager manager = Create("k");
            manager.Add("a", 1);
            manager.Add("b", 2);
            // Adding an existing key replaces its value: the size stays 2 and Get returns 3.
            manager.Add("a", 3);
            Assert.Equal(2, manager.CacheSize);
            Assert.Equal(3, manager.Get("a"));

            manager.Remove("a");
            Assert.Null(manager.Get("a"));
            Assert.Equal(1, manager.CacheSize);
        }

        [Fact]
        public void GetWhileAnotherThreadAddsAndRemovesTheItem()
        {
            CacheManager manager = Create("k");
            Thread writer = new Thread(() =>
            {
                for (int n = 0; n < 200000; n++)
                {
                    manager.Add("a", n);
                    manager.Remove("a");
                }
            });
            writer.Start();
            // The reader keeps calling Get while the writer adds and removes the same key. The
            // test passes when neither thread throws, and Get's result is not checked.
            while (writer.IsAlive)
                manager.Get("a");
            writer.Join();
        }

        [Fact]
        public void AddRefusesAnEmptyKeyOrNullDataAndIgnoresThemWithExpirations()
        {
            CacheManager manager = Create("k");
            Assert.Throws<ArgumentException>(() => manager.Add(String.Empty, 1));
            Assert.Throws<ArgumentException>(() => manager.Add("a", null));

            // With a callback, an empty key or null data is ignored instead of throwing, so
            // nothing is stored and the size stays 0.
            manager.Add(String.Empty, 1, null, OnRemoved);
            manager.Add("a", null, null, OnRemoved);
            Assert.Equal(0, manager.CacheSize);
        }

        [Fact]
        public void ExpiredItemsAreRemovedByThePollAndTheirCallbacksFire()
        {
            CacheManager manager = Create("k");
            // AbsoluteTime(Now) and SlidingTime(0) are already due, while SlidingTime(60) is not,
            // so only "lasting" should survive the poll.
            manager.Add("absolute", 1, Expiring(new AbsoluteTime(DateTime.Now)), OnRemoved);
            manager.Add("sliding", 2, Expiring(new SlidingTime(0)), OnRemoved);
            manager.Add("lasting", 3, Expiring(new SlidingTime(60)), OnRemoved);

            WaitFor(() => manager.CacheSize == 1);
            Assert.Equal(new[] { "absolute:Expired", "sliding:Expired" }, Removed());
            Assert.Equal(3, manager.Get("lasting"));
        }

        [Fact]
        public void ScavengingRemovesTheLeastRecentlyAccessedDownToTheTarget()
        {
            // Max 3, target 2. The sleeps give each item a distinct access time, and Get("a")
            // refreshes "a". Adding "d" makes four items, more than three, so scavenging removes
            // the two least recently accessed, "b" and "c".
            CacheManager manager = Create("k", 3, 2);
            foreach (string key in new[] { "a", "b", "c" })
            {
                manager.Add(key, key, null, OnRemoved);
                Thread.Sleep(5);
            }
            manager.Get("a");
            Thread.Sleep(5);
            manager.Add("d", "d", null, OnRemoved);

            WaitFor(() => manager.CacheSize == 2);
            Assert.Equal(new[] { "b:Scavenged", "c:Scavenged" }, Removed());
            Assert.Equal("a", manager.Get("a"));
            Assert.Equal("d", manager.Get("d"));
        }

        [Fact]
        public void FlushEmptiesMemoryAndStartCacheBringsTheItemsBack()
        {
            CacheManager manager = Create("k");
            manager.Add("a", "x");
            // Flush writes the items out and empties memory. StartCache loads them back from the
            // file.
            manager.Flush();
            Assert.Equal(0, manager.CacheSize);
            Assert.Null(manager.Get("a"));

            manager.StartCache();
            Assert.Equal(1, manager.CacheSize);
            Assert.Equal("x", manager.Get("a"));
        }

        [Fact]
        public void ArchiveKeysInOneFileAreKeptApart()
        {
            // Two archive keys share one file. Each manager must reload only its own item.
            CacheManager one = Create("one");
            CacheManager two = Create("two");
            one.Add("a", 1);
            one.Flush();
            two.Add("b", 2);
            two.Flush();

            one.StartCache();
            two.StartCache();
            Assert.Equal(1, one.CacheSize);
            Assert.Equal(1, one.Get("a"));
            Assert.Equal(1, two.CacheSize);
            Assert.Equal(2, two.Get("b"));
        }

        [Fact]
        public void AFileThatCantBeReadIsNotWrittenOver()
        {
            CacheManager manager = Create("k");
            // The file is overwritten with text that cannot be loaded. Creating another manager
            // then throws, and a flush by the existing manager throws and leaves the text
            // unchanged.
            File.WriteAllText(m_path, "not an archive");
            Assert.Throws<SerializationException>(() => Create("k"));

            manager.Add("a", 1);
            Assert.Throws<SerializationException>(() => manager.Flush());
            Assert.Equal("not an archive", File.ReadAllText(m_path));
        }

        [Fact]
        public void AFailedFlushLeavesTheFileAndTheItemsAsTheyWere()
        {
            CacheManager one = Create("one");
            one.Add("a", 1);
            one.Flush();

            CacheManager two = Create("two");
            two.Add("b", new MemoryStream());
            // After the failed flush, "two" still holds its item in memory, and the archive that
            // "one" flushed earlier can still be loaded.
            Assert.Throws<SerializationException>(() => two.Flush());
            Assert.Equal(1, two.CacheSize);
            one.StartCache();
            Assert.Equal(1, one.Get("a"));
        }

        [Fact]
        public void ATypeOutsideTheCoreTheCacheAndTheProgramIsNeitherKeptNorBroughtBack()
        {
            CacheManager manager = Create("k");
            manager.Add("a", new LinkedList<int>());
            // LinkedList<int> is outside the assembly of object, the cache and the program, so
            // ArchieveBinder refuses to write it. A file written directly with that type is then
            // refused on load.
            Assert.Throws<SerializationException>(() => manager.Flush());

            using (FileStream stream = File.Create(m_path))
                new BinaryFormatter().Serialize(stream, new LinkedList<int>());
            Assert.Throws<SerializationException>(() => Create("k"));
        }

        [Fact]
        public void CleanCacheEmptiesTheCacheAndItsArchive()
        {
            CacheManager manager = Create("k");
            manager.Add("a", 1);
            manager.Flush();
            manager.StartCache();

            manager.CleanCache();
            Assert.Equal(0, manager.CacheSize);
            // A new manager with the same key loads nothing, which shows the archive was emptied
            // as well.
            Assert.Equal(0, Create("k").CacheSize);
        }

        [Fact]
        public void CacheRunDownStopsThePolling()
        {
            CacheManager manager = Create("k");
            manager.Add("first", 1, Expiring(new AbsoluteTime(DateTime.Now)), OnRemoved);
            WaitFor(() => manager.CacheSize == 0);

            // After CacheRunDown, "second" is already due but remains for 1.5 seconds, longer than
            // one poll, and only "first" ever reaches OnRemoved.
            manager.CacheRunDown();
            manager.Add("second", 2, Expiring(new AbsoluteTime(DateTime.Now)), OnRemoved);
            Thread.Sleep(1500);
            Assert.Equal(1, manager.CacheSize);
            Assert.Equal(new[] { "first:Expired" }, Removed());
        }
    }
}
