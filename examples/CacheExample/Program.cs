/*
 * Walks a file-backed cache through its features by creating CacheManager instances from one
 * ExampleSettings, so every manager shares a single storage path. A first manager is cleaned, then
 * used for add, get and remove, an immediate expiration and scavenging, while WaitForSize polls
 * until the size the walk expects is reached. After a flush and restart, managers for the keys
 * "example" and "other" are created over the same file, one is cleaned, and finally all four are
 * run down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Aldavo.Cache;
using Aldavo.Cache.Expiration;

namespace CacheExample
{
    /// <summary>
    /// Runs the cache's jobs over the archive file named by the first argument.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Passed to the adds with expirations or a null expiration list, so removals print their
        /// key and reason.
        /// </summary>
        static void OnRemoved(string key, object cacheObject, ECacheItemRemovedReason reason)
        {
            Console.WriteLine("  callback: '{0}' removed, reason {1}", key, reason);
        }

        /// <summary>
        /// Polls CacheSize every 50 ms until it equals size or ten seconds pass; on timeout it
        /// returns quietly, and the next line prints whatever size was reached.
        /// </summary>
        static void WaitForSize(CacheManager manager, int size)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (manager.CacheSize != size && DateTime.Now < deadline)
                Thread.Sleep(50);
        }

        public static void Main(string[] args)
        {
            // With no argument the cache file goes in the temporary folder.
            string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "aldavo-cache-example.bin");
            ExampleSettings settings = new ExampleSettings(path);

            CacheManager manager = CacheManagerFactory.CreateCacheManager(settings, "example");
            Console.WriteLine("Created over {0}: {1} items loaded", path, manager.CacheSize);
            manager.CleanCache();

            Console.WriteLine("Add, Get, Remove:");
            manager.Add("apple", "red");
            manager.Add("pear", "green");
            Console.WriteLine("  apple = {0}, pear = {1}, size {2}", manager.Get("apple"), manager.Get("pear"), manager.CacheSize);
            manager.Remove("pear");
            Console.WriteLine("  pear removed: pear = {0}, size {1}", manager.Get("pear") ?? "(none)", manager.CacheSize);
            try
            {
                manager.Add(String.Empty, "nothing");
            }
            catch (ArgumentException)
            {
                Console.WriteLine("  an empty key is refused with ArgumentException");
            }

            Console.WriteLine("Expiration:");
            List<ICacheItemExpiration> expirations = new List<ICacheItemExpiration>();
            // An absolute time of now makes "ticket" due at once; with apple the only other item,
            // the cache goes from 2 back to 1.
            expirations.Add(new AbsoluteTime(DateTime.Now));
            manager.Add("ticket", "valid until now", expirations, OnRemoved);
            WaitForSize(manager, 1);
            Console.WriteLine("  size {0}", manager.CacheSize);

            Console.WriteLine("Scavenging past 4 items, down to 2 (apple is read before the last add):");
            // Four adds on top of apple make five items, one past the maximum of four, and the
            // wait expects the scavenging target of two.
            for (int i = 1; i <= 4; i++)
            {
                if (4 == i)
                    manager.Get("apple");
                manager.Add("item" + i, i, null, OnRemoved);
                // Spaces the adds apart so each item gets a distinct time.
                Thread.Sleep(20);
            }
            WaitForSize(manager, 2);
            Console.WriteLine("  size {0}: apple = {1}, item4 = {2}", manager.CacheSize, manager.Get("apple"), manager.Get("item4"));

            Console.WriteLine("Persistence:");
            manager.Flush();
            Console.WriteLine("  flushed: size {0}, apple = {1}", manager.CacheSize, manager.Get("apple") ?? "(none)");
            manager.StartCache();
            Console.WriteLine("  started again: size {0}, apple = {1}", manager.CacheSize, manager.Get("apple"));
            manager.Flush();
            // Same file, different key, so its items are kept apart from "example".
            CacheManager other = CacheManagerFactory.CreateCacheManager(settings, "other");
            other.Add("plum", "blue");
            other.Flush();
            CacheManager second = CacheManagerFactory.CreateCacheManager(settings, "example");
            Console.WriteLine("  second manager on the file: size {0}, apple = {1}, item4 = {2}", second.CacheSize, second.Get("apple"), second.Get("item4"));
            other.StartCache();
            Console.WriteLine("  key 'other' in the same file: size {0}, plum = {1}", other.CacheSize, other.Get("plum"));

            Console.WriteLine("CleanCache:");
            second.CleanCache();
            CacheManager third = CacheManagerFactory.CreateCacheManager(settings, "example");
            Console.WriteLine("  size {0}, a manager created after it: size {1}", second.CacheSize, third.CacheSize);

            // Every manager created above is run down.
            manager.CacheRunDown();
            second.CacheRunDown();
            other.CacheRunDown();
            third.CacheRunDown();
            Console.WriteLine("Run down: polling stopped, scheduler threads ended");
        }
    }
}
