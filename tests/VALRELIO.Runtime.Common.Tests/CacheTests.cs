/*
 * Exercises CacheFactory's named caches: storing and reading entries, missing keys, absolute,
 * relative and sliding expirations, and the callback raised when an entry expires. The timing
 * tests use real sleeps and assert only well inside or well past each expiry, so a loaded machine
 * has some slack. The "files" name used here is the one cache name that ConfigurationTests finds
 * in the cache section, and the memory and file tests share the same Get, TryGet, Set and Remove
 * calls.
 */
using System;
using System.Runtime.Caching;
using System.Threading;
using VALRELIO.Runtime.Common.Cache;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so Init runs before each one, but its flag
        /// makes only the first call initialize.
        /// </summary>
        public CacheTests()
        {
            AppSetup.Init();
        }

        /// <summary>
        /// Stored in both the "orders" and "files" caches. The tests read its public fields back
        /// after a round trip.
        /// </summary>
        [Serializable]
        public class Order
        {
            public int Id;
            public string Name;
        }

        [Fact]
        public void MemoryCache_RoundTripAndMissingKey()
        {
            var cache = CacheFactory.GetInstance("orders");
            cache.Set("a", new Order { Id = 1, Name = "first" });
            Assert.Equal("first", ((Order)cache.Get("a")).Name);
            Assert.True(cache.Contains("a"));
            // Names keep instances apart: a key set in "orders" is not seen through "other".
            Assert.False(CacheFactory.GetInstance("other").Contains("a"));

            cache.Remove("a");
            // TryGet returns null for a missing key, while Get throws; the message names the entry
            // as cache name, "$$" and key.
            Assert.Null(cache.TryGet("a"));
            var ex = Assert.Throws<VALRELIOCacheException>(() => cache.Get("a"));
            Assert.Equal("CACHE_000001$NOT_FOUND_CACHE_OBJECT", ex.FormattedErrorCode);
            Assert.Equal("未能找到缓存对象[orders$$a]", ex.Message);
            // A null value is refused with the cache exception instead of being stored.
            Assert.Throws<VALRELIOCacheException>(() => cache.Set("n", null));
        }

        [Fact]
        public void NamedFileCache_RoundTripsThroughFiles()
        {
            var cache = CacheFactory.GetInstance("files");
            cache.Set("order.1", new Order { Id = 7, Name = "stored" });
            var order = (Order)cache.Get("order.1");
            Assert.Equal(7, order.Id);
            Assert.Equal("stored", order.Name);
            cache.Remove("order.1");
            Assert.Null(cache.TryGet("order.1"));

            // FileCache.Default is used directly as an ObjectCache. Both AddOrGetExisting
            // overloads must return the stored "old", not the new value.
            var raw = FileCache.Default;
            raw.Set("kept", "old", ObjectCache.InfiniteAbsoluteExpiration);
            Assert.Equal("old", raw.AddOrGetExisting(new CacheItem("kept", "new"), new CacheItemPolicy()).Value);
            Assert.Equal("old", raw.AddOrGetExisting("kept", "new", new CacheItemPolicy()));
        }

        [Fact]
        public void Expirations_DropEntriesAtTheirTime()
        {
            var memory = CacheFactory.GetInstance();
            // An absolute time already in the past makes the entry unreadable at once.
            memory.Set("past", "v", DateTime.Now.AddSeconds(-1));
            Assert.Null(memory.TryGet("past"));
            // An int is read as seconds. With 2, the entry is present at about 1.2 s and gone at
            // about 2.4 s.
            memory.Set("seconds", "v", 2);

            var files = CacheFactory.GetInstance("files");
            files.Set("span", "v", TimeSpan.FromSeconds(2));
            files.Set("again", "old", DateTime.Now.AddSeconds(1));
            // A plain Set on an existing key replaces the 1 s expiry too, so "again" still reads
            // "new" at 2.4 s.
            files.Set("again", "new");
            files.Set("sliding", "v", new VALRELIOCacheItemPolicy { SlidingExpiration = TimeSpan.FromSeconds(2) });

            // A sliding expiration would move on with this read, more than a second in.
            Thread.Sleep(1200);
            Assert.Equal("v", memory.Get("seconds"));
            Assert.Equal("v", files.Get("span"));
            Assert.Equal("v", files.Get("sliding"));
            // Now at about 2.4 s, past the 2 s expiries of "seconds" and "span".
            Thread.Sleep(1200);
            Assert.Null(memory.TryGet("seconds"));
            Assert.Null(files.TryGet("span"));
            Assert.Equal("new", files.Get("again"));
            // Each read moved the sliding entry on; two seconds after the last one it is gone.
            Assert.Equal("v", files.Get("sliding"));
            // The last read was at about 2.4 s. Sleeping 2.2 s reaches about 4.6 s, more than 2 s
            // after it.
            Thread.Sleep(2200);
            Assert.Null(files.TryGet("sliding"));
        }

        [Fact]
        public void UpdateCallback_IsCalledWhenEntryExpires()
        {
            var cache = CacheFactory.GetInstance("callback");
            string seenKey = null;
            object seenValue = null;
            object readBack = null;
            // The callback receives the key, the value and the cache as source. It sets seenKey
            // last, so once the wait ends, seenValue and readBack are already filled.
            cache.Set("k", "value", new VALRELIOCacheItemPolicy
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddMilliseconds(200),
                UpdateCallback = (key, value, source) => { seenValue = value; readBack = source.TryGet(key); seenKey = key; }
            });
            // The expiry is 200 ms, but the wait allows 60 s because a background thread raises
            // the callback at a time the test does not set.
            Assert.True(AppSetup.WaitFor(() => seenKey != null, 60000));
            Assert.Equal("k", seenKey);
            Assert.Equal("value", seenValue);
            // The entry can still be read through source while its own callback runs.
            Assert.Equal("value", readBack);
        }
    }
}
