/*
 * Adapter whose single static FileCache, named "FileCache", is built by the first constructor call
 * from that call's config. Every GetInstance returns a prefixed view of that one store.
 */
namespace VALRELIO.Runtime.Common.Cache
{
    public class FileCacheAdapter : CacheAdapter
    {
        private static FileCache cache;

        public FileCacheAdapter()
            : this(null)
        { 
        }

        public FileCacheAdapter(VALRELIO.Runtime.Config.Runtime.CacheConfig config)
        {
            if (cache == null)
            {
                cache = new FileCache("FileCache", SetConfig(config));
            }
            
        }

        public override ICache GetInstance(string name)
        {
            return new CacheWapper(name, cache);
        }

    }
}
