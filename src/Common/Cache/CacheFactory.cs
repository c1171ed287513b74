/*
 * Resolves a cache name to an ICache. On first use it builds two static tables from the cache
 * config section: one maps adapter names to adapter instances, the other maps configured cache
 * names to their adapter. The build runs once under a lock, with double-checked reads of the
 * volatile _loaded flag. A null or unconfigured name falls back to the built-in MemoryCache
 * adapter.
 */
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using System;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Common.Cache
{
    public class CacheFactory
    {
        private const string MemoryCache = "MemoryCache";
        private const string FileCache = "FileCache";

        private static readonly IDictionary<string, ICacheAdapter> CacheTypeDic = new Dictionary<string, ICacheAdapter>();

        /// <summary>
        /// 缓存实例的值，cacheType或者filettype
        /// </summary>
        private static readonly IDictionary<string, ICacheAdapter> CacheDic = new Dictionary<string, ICacheAdapter>();

        /// <summary>
        /// Set only after both tables are filled, so no thread reads them while they are being built.
        /// </summary>
        private static volatile bool _loaded;
        
        public static ICache GetInstance(string name = null)
        {
            if (!_loaded)
            {
                lock (CacheTypeDic)
                {
                    if (!_loaded)
                    {
                        CacheConfigSection cacheConfig = VALRELIOConfigurationManager.GetSection<CacheConfigSection>();
                        #region CacheConfig

                        if (cacheConfig != null)
                        {
                            foreach (var config in cacheConfig.CacheConfigGroup)
                            {
                                if (!CacheTypeDic.ContainsKey(config.Name))
                                {
                                    // Type.GetType needs an assembly-qualified name unless the
                                    // type is in the calling assembly or mscorlib. The type needs
                                    // a constructor that takes the CacheConfig, and one that does
                                    // not implement ICacheAdapter is stored as null.
                                    Type type = Type.GetType(config.CacheType);
                                    if (type == null)
                                    {
                                        throw new VALRELIOCacheException(CacheErrorCode.CAN_NOT_FOUND_CACHE_TYPE, config.Name);
                                    }
                                    CacheTypeDic[config.Name] = Activator.CreateInstance(type, config) as ICacheAdapter;
                                }
                            }
                            #region CacheName

                            foreach (var cacheName in cacheConfig.CacheNames)
                            {
                                if (!CacheDic.ContainsKey(cacheName.Name))
                                {
                                    // The referenced adapter must be defined in CacheConfigGroup;
                                    // otherwise the indexer throws KeyNotFoundException.
                                    CacheDic.Add(cacheName.Name, CacheTypeDic[cacheName.cacheAdapter]);
                                }
                            }
                            #endregion

                        }
                        #endregion

                        // A configured adapter named "MemoryCache" replaces the built-in one.
                        if (!CacheTypeDic.ContainsKey(MemoryCache))
                        {
                            CacheTypeDic[MemoryCache] = new MemoryCacheAdapter();
                        }
                        // If loading throws, this flag stays false and the next call rebuilds the
                        // tables; the ContainsKey checks skip entries already added.
                        _loaded = true;

                    }
                }
            }

            if (name == null)
            {
                return CacheTypeDic[MemoryCache].GetInstance(null);//memory
            }

            if (CacheDic.ContainsKey(name))//配置的名字
            {
                return CacheDic[name].GetInstance(name);
            }
            return CacheTypeDic[MemoryCache].GetInstance(name);//memory

        }

    }
}
