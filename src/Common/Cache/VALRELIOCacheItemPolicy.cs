/*
 * Expiry and update settings that AbstractCache turns into a CacheItemPolicy; by default an entry
 * never expires and does not slide.
 */
using System;
using System.Runtime.Caching;

namespace VALRELIO.Runtime.Common.Cache
{
    public class VALRELIOCacheItemPolicy
    {
        /// <summary>
        /// Receives the caller's unprefixed key, the entry's current value and the ICache wrapper
        /// that stored it.
        /// </summary>
        public delegate void CacheUpdateCallback(string key, object value, ICache source);

        private DateTimeOffset _absoluteExpiration = ObjectCache.InfiniteAbsoluteExpiration;

        public DateTimeOffset AbsoluteExpiration
        {
            get { return _absoluteExpiration; }
            set { _absoluteExpiration = value; }
        }

        private TimeSpan _slidingExpiration = ObjectCache.NoSlidingExpiration;
        public TimeSpan SlidingExpiration
        {
            get { return _slidingExpiration; }
            set { _slidingExpiration = value; }
        }

        public CacheUpdateCallback UpdateCallback { get; set; }
    }
}
