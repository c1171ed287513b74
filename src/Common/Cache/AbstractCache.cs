/*
 * Lets many named logical caches share one ObjectCache store by prefixing every key with the cache
 * name and "$$", so different names never read each other's entries. Each public method first
 * rewrites the caller's key through JoinKey and then forwards to the store. The Set overloads turn
 * their expiry arguments into an absolute time or a CacheItemPolicy. The plain Set paths refuse
 * null values, and Get throws where TryGet returns null.
 */
using VALRELIO.Runtime.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace VALRELIO.Runtime.Common.Cache
{
    public abstract class AbstractCache : ICache
    {
        public string CacheName { get; set; }
        private readonly ObjectCache _cache;

        private readonly IGTPLog logger = VALRELIOLogManager.GetLogger<AbstractCache>();

        protected AbstractCache(string name, ObjectCache cache)
        {
            CacheName = name;
            _cache = cache;
        }

        /// <summary>
        /// For CacheName "orders" and key "42" this yields "orders$$42"; a null CacheName
        /// concatenates as empty, giving "$$42".
        /// </summary>
        private string JoinKey(string key)
        {
            return this.CacheName + "$$" + key;
        }

        private void CheckNullValue(string key, object value)
        {
            if (value == null)
            {
                logger.WriteTraceLog(LogLevel.Error, "缓存值为空");
                throw new VALRELIOCacheException(CacheErrorCode.CAN_NOT_CACHE_NULL_VALUE, new object[] { key });
            }
        }

        public void Set(string key, object value)
        {
            key = JoinKey(key);
            CheckNullValue(key, value);
            _cache.Set(key, value, ObjectCache.InfiniteAbsoluteExpiration);
        }

        /// <summary>
        /// absoluteExpiration counts seconds from now, so 60 keeps the entry for one minute.
        /// </summary>
        public void Set(string key, object value, int absoluteExpiration)
        {
            key = JoinKey(key);
            CheckNullValue(key, value);
            _cache.Set(key, value, DateTimeOffset.Now.AddSeconds(absoluteExpiration));
        }

        public void Set(string key, object value, TimeSpan expiryTimeSpan)
        {
            key = JoinKey(key);
            CheckNullValue(key, value);
            _cache.Set(key, value, DateTimeOffset.Now.Add(expiryTimeSpan));
        }

        /// <summary>
        /// new DateTimeOffset(DateTime) takes its offset from Kind: UTC times get a zero offset,
        /// Local and Unspecified times get the local offset.
        /// </summary>
        public void Set(string key, object value, DateTime expiryDate)
        {
            key = JoinKey(key);
            CheckNullValue(key, value);
            _cache.Set(key, value, new DateTimeOffset(expiryDate));
        }

        public void Set(string key, object value, VALRELIOCacheItemPolicy policy)
        {
            // The unprefixed key is kept so the update callback reports the key the caller used,
            // not the stored "name$$key" form.
            string callerKey = key;
            key = JoinKey(key);

            CacheItemPolicy item = new CacheItemPolicy();
            item.SlidingExpiration = policy.SlidingExpiration;
            item.AbsoluteExpiration = policy.AbsoluteExpiration;
            if (policy.UpdateCallback != null)
            {
                // Adapts the library callback to the policy's delegate, passing the entry's
                // current value and this wrapper as the source.
                item.UpdateCallback = (args) =>
                {
                    policy.UpdateCallback(callerKey, args.Source.Get(args.Key), this);
                };
            }
            // When the store is MemoryCache, the library rejects a policy that sets both a finite
            // absolute time and a sliding span.
            _cache.Set(key, value, item);
        }

        public object TryGet(string key)
        {
            key = JoinKey(key);
            return _cache.Get(key);
        }

        /// <summary>
        /// Unlike TryGet, a missing or expired entry is an error here, and the exception carries
        /// the prefixed key.
        /// </summary>
        public object Get(string key)
        {
            key = JoinKey(key);
            object data = _cache.Get(key);

            if (data == null)
            {
                logger.WriteTraceLog(LogLevel.Error, "没有发现缓存值");
                throw new VALRELIOCacheException(CacheErrorCode.NOT_FOUND_CACHE_OBJECT, new object[] { key });
            }
            return data;
        }

        public void Remove(string key)
        {
            key = JoinKey(key);
            _cache.Remove(key);
        }


        /// <summary>
        /// 清除单个缓存实例中的所有数据
        /// </summary>
        public void Clear()
        {
            // JoinKey with an empty key gives the bare prefix, such as "orders$$", which matches
            // only this name's entries.
            string prefix = JoinKey("");

            //通过名称来判断
            foreach (KeyValuePair<string, object> item in _cache)
            {
                if (item.Key.StartsWith(prefix))
                {
                    _cache.Remove(item.Key);
                }
            }
        }

        /// <summary>
        /// Determines whether the cache contains a specific key.
        /// </summary>
        public bool Contains(string key)
        {
            key = JoinKey(key);
            return _cache.Contains(key);
        }

        /// <summary>
        /// Counts the whole underlying store, including entries of every other name that shares it.
        /// </summary>
        public long Count()
        {
            return _cache.GetCount();
        }
    }
}
