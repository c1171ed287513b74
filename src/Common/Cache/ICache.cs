using System;

namespace VALRELIO.Runtime.Common.Cache
{
    /// <summary>
    /// Named cache; the Set overloads differ only in how the entry expires.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// The name is settable, so one instance can be renamed after an adapter hands it out.
        /// </summary>
        string CacheName { get; set; }
        //
        // 摘要:
        //     Adds a new entry into the cache with the specified key and value and with no
        //     expirations.
        //
        // 参数:
        //   key:
        //     A unique identifier for the cache entry.
        //
        //   value:
        //     The object to be inserted into the cache.
        //
        // 异常:
        //   System.ArgumentNullException:
        //     The key parameter or the value parameter is null.
        void Set(string key, object value);
        //
        // 摘要:
        //     Adds a new entry into the cache with the specified key, value and expiration
        //     policies.
        //
        // 参数:
        //   key:
        //     A unique identifier for the cache entry.
        //
        //   value:
        //     The object to insert.
        //
        //   policy:
        //     An System.Runtime.Caching.CacheItemPolicy object that contains eviction details
        //     for the cache entry.
        //
        // 异常:
        //   System.ArgumentNullException:
        //     The key parameter or the value parameter is null.
        void Set(string key, object value, VALRELIOCacheItemPolicy policy);
        //
        // 摘要:
        //     Adds a new expiry date entry into the cache with the absolut time expiry
        //
        // 参数:
        //   key:
        //     A unique identifier for the cache entry.
        //
        //   value:
        //     The object to insert.
        //
        //   absoluteDate:
        //     The absolute time at which the cache entry expires.
        //
        // 异常:
        //   System.ArgumentNullException:
        //     The key parameter or the value parameter is null.
        void Set(string key, object value, DateTime absoluteDate);

        /// <summary>
        /// Expiry given as a plain int; its unit is set by the implementation, not by this
        /// interface.
        /// </summary>
        void Set(string key, object value, int expiryExpiration);

        /// <summary>
        /// Expiry given as a span measured from the time of the call.
        /// </summary>
        void Set(string key, object value, TimeSpan expiryTimeSpan);
        
        /// <summary>
        /// Declared apart from Get, but the interface fixes no difference for a missing key, so
        /// callers depend on the implementation.
        /// </summary>
        object TryGet(string key);
        //
        // 摘要:
        //     Gets the specified cache entry from the cache as an System.Object instance.
        //
        // 参数:
        //   key:
        //     A unique identifier for the cache entry to get.
        //
        // 返回结果:
        //     The cache entry that is identified by key.
        object Get(string key);
        //
        // 摘要:
        //     Removes the cache entry from the cache.
        //
        // 参数:
        //   key:
        //     A unique identifier for the cache entry to remove.
        void Remove(string key);
        /// <summary>
        /// Empties this cache only; other named caches are not covered by this contract.
        /// </summary>
        void Clear();
        bool Contains(string key);
        /// <summary>
        /// Returns long so counts beyond int range fit.
        /// </summary>
        long Count();
    }
}
