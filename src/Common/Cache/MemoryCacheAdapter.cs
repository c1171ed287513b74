/*
 * Adapter around one static MemoryCache named "MemoryCache", created by the first constructor call
 * with that call's converted settings. Every GetInstance returns a CacheWapper over it, so all
 * names share one store and differ only by key prefix.
 */
using System.Runtime.Caching;
using VALRELIO.Runtime.Config.Runtime;

namespace VALRELIO.Runtime.Common.Cache
{
    /// <summary>
    /// 适配器，适配应用程序内使用的内存缓存框架
    /// </summary>
    public class MemoryCacheAdapter : CacheAdapter
    {
        private static MemoryCache cache;

        public MemoryCacheAdapter()
            : this(null)
        {

        }

        public MemoryCacheAdapter(VALRELIO.Runtime.Config.Runtime.CacheConfig config)
        {
            if (cache == null)
            {
                cache = new MemoryCache("MemoryCache", SetConfig(config));
            }
        }

        public override ICache GetInstance(string name)
        {
            return new CacheWapper(name, cache); 
        }

    }
}
