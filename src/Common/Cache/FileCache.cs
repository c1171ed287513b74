/*
 * Implements ObjectCache by writing each value to its own file with BinaryFormatter and keeping
 * per-entry metadata (file path, expiry, sliding span) in a FileCacheItem index. Index objects
 * live in a static dictionary keyed by cache name, so every FileCache built with the same name
 * shares one index and the settings of its first construction. Set derives the file path from the
 * key and writes both the metadata and the file under a lock shared by all instances. Get checks
 * the metadata, deletes expired entries and refreshes sliding ones. Region names are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Collections.Specialized;
using System.IO;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Common.Cache
{
    public class FileCache : ObjectCache
    {
        /// <summary>
        /// 一个应用程序域可以有多个FileCache对象
        /// </summary>
        private FileCacheItem currentCache = null;

        /// <summary>
        /// Static, so this one lock serialises directory creation, writes and deletes across every
        /// FileCache instance and name.
        /// </summary>
        private static object lockObj = new object();

        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<FileCache>();

        private static Dictionary<string, FileCacheItem> instances = new Dictionary<string, FileCacheItem>();

        public static FileCache Default
        {
            get { return new FileCache("Default");}
        }

        public FileCache(string name, NameValueCollection config = null)
        {
            lock (instances)
            {
                // An existing index is reused as it is, so config passed on later constructions
                // with the same name has no effect.
                if (instances.ContainsKey(name))
                {
                    currentCache = instances[name];
                }
                else
                {
                    currentCache = new FileCacheItem(name);
                    if (config != null)
                    {
                        if (config["FileCachePath"] != null)
                        {
                            currentCache.CachePath = config["FileCachePath"];

                        }

                        if (config["CacheSubDirs"] != null)
                        {
                            // int.Parse throws FormatException on a non-numeric value; 0 turns off
                            // the hashed subfolder level.
                            currentCache.CacheSubDirs = int.Parse(config["CacheSubDirs"]);
                        }
                    }
                    instances.Add(name, currentCache);
                }
            }
        }

        /// <summary>
        /// Change monitors, enumeration and DefaultCacheCapabilities all throw
        /// NotSupportedException.
        /// </summary>
        public override System.Runtime.Caching.CacheEntryChangeMonitor CreateCacheEntryChangeMonitor(IEnumerable<string> keys, string regionName = null)
        {
            throw new NotSupportedException();
        }

        protected override IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 判断缓存是否存在
        /// </summary>
        /// <param name="key"></param>
        /// <param name="regionName"></param>
        /// <returns></returns>
        public override bool Contains(string key, string regionName = null)
        {
            // Consults only the in-memory index, so it can report true for an entry whose file is
            // gone or whose time has passed, where Get returns null.
            return currentCache.Contains(key);
        }
        /// <summary>
        /// 如果存在该key的缓存对象，则返回，如不存在，则插入
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="absoluteExpiration"></param>
        /// <param name="regionName"></param>
        /// <returns></returns>
        public override object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
        {
            // Get returns null for a missing, expired or file-less entry, and in each of those
            // cases the new value is stored and returned.
            object cacheObj = Get(key);

            if (cacheObj == null)
            {
                Set(key, value, absoluteExpiration);
                return value;
            }

            return cacheObj;
        }
        

        public override System.Runtime.Caching.CacheItem AddOrGetExisting(System.Runtime.Caching.CacheItem value, System.Runtime.Caching.CacheItemPolicy policy)
        {
            var cacheObj = Get(value.Key);
            if (cacheObj == null)
            {
                Set(value, policy);
                return value;
            }

            // An existing value comes back in a new CacheItem under the caller's key, and the
            // given item is not stored.
            return new CacheItem(value.Key, cacheObj);
        }

        public override object AddOrGetExisting(string key, object value, System.Runtime.Caching.CacheItemPolicy policy, string regionName = null)
        {
            var item = new CacheItem(key, value);
            return AddOrGetExisting(item, policy).Value;
        }

        public override object Get(string key, string regionName = null)
        {
            // Returns null in three cases: no metadata, no file on disk, or expiry reached. Only
            // the expired case also deletes the entry.
            if (currentCache[key] == null) 
                return null;
            FileCache_Model FileModel = currentCache[key] as FileCache_Model;
            FileInfo file = new FileInfo(FileModel.FilePath);
            if (!file.Exists)
                return null;
            object obj = null;

            //缓存过期，则删除该缓存
            if (DateTime.Now >= FileModel.ExpirationTime)
            {
                Remove(key);
                return null;   
            }
            else
            {
                obj = SerializeHelper.DeserializeFromBinary(typeof(FileCache_Model), FileModel.FilePath);
                //滑动过期的缓存，每次读取后从此时起重新计算失效时间
                if (FileModel.SlidingExpiration != ObjectCache.NoSlidingExpiration)
                {
                    // Only the in-memory metadata moves: with a 10-minute sliding span, a read at
                    // 12:00 pushes expiry to 12:10.
                    FileModel.ExpirationTime = DateTimeOffset.Now.Add(FileModel.SlidingExpiration);
                }
            }            

            return obj;

        }

        public override System.Runtime.Caching.CacheItem GetCacheItem(string key, string regionName = null)
        {
            var value = Get(key);

            return new CacheItem(key, value);
        }

        private string GetFilePath(string key)
        {
            string path = "";
            if (!string.IsNullOrEmpty(currentCache.CahceName))
            {
                path += "\\" + currentCache.CahceName;
            }
            if (currentCache.CacheSubDirs != 0)
            {
                int subDir = Math.Abs(key.GetHashCode()) % currentCache.CacheSubDirs;
                path = path + @"\" + subDir.ToString();
            }
            // Each dot in the key adds a folder level, so "a.b.c" ends in \a\b\c.cache.
            string[] parts = key.Split(new char[] { '.' });

            for (int i = 0; i < parts.Length; i++)
            {
                path += @"\" + parts[i];
            }
            path = DirectoryHelper.GetMapPath(currentCache.CachePath) + path + ".cache";
            return path;
        }

        public override void Set(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
        {
            string filePath = GetFilePath(key);
            string dirPath = DirectoryHelper.GetFilePath(filePath);

            //此处需线程同步，防止删除文件时，创建目录，导致不同步
            lock (lockObj)
            {

                if (!DirectoryHelper.Exits(dirPath))
                {
                    DirectoryHelper.CreateDirectory(dirPath);
                }
                FileCache_Model FileModel = new FileCache_Model();
                FileModel.CreateTime = DateTime.Now;
                // SlidingExpiration stays TimeSpan.Zero, which equals NoSlidingExpiration, so
                // entries stored through this overload never slide.
                FileModel.ExpirationTime = absoluteExpiration;
                FileModel.FilePath = filePath;
                // The old metadata is dropped first because FileCacheItem.Add throws on a
                // duplicate key. SerializeToBinary opens with FileMode.Create, which overwrites
                // any old file.
                currentCache.Remove(key);
                currentCache.Add(key, FileModel);
                SerializeHelper.SerializeToBinary(value, filePath);
            }
        }

        public override void Set(System.Runtime.Caching.CacheItem item, System.Runtime.Caching.CacheItemPolicy policy)
        {
            Set(item.Key, item.Value, policy);
        }

        public override void Set(string key, object value, System.Runtime.Caching.CacheItemPolicy policy, string regionName = null)
        {
            // A sliding expiration first runs from now; Get moves it on with every read.
            Set(key, value, policy.SlidingExpiration == ObjectCache.NoSlidingExpiration ? policy.AbsoluteExpiration : DateTimeOffset.Now.Add(policy.SlidingExpiration));
            // Runs after the inner Set because that call replaces the metadata with a fresh model
            // whose sliding span is zero.
            currentCache[key].SlidingExpiration = policy.SlidingExpiration;
        }

        /// <summary>
        /// A key with no live entry maps to null, and a key repeated in keys makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public override IDictionary<string, object> GetValues(IEnumerable<string> keys, string regionName = null)
        {
            IDictionary<string, object> retVal = new Dictionary<string, object>();
            foreach (var key in keys)
            {
                retVal.Add(key, Get(key));
            }
            return retVal;
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="regionName"></param>
        /// <returns></returns>
        public override object Remove(string key, string regionName = null)
        {
            object obj = null;

            //使用该对象的锁保证线程安全
            lock (lockObj)
            {
                try
                {
                    if (currentCache.Contains(key))
                    {
                        var path = currentCache[key].FilePath;
                        currentCache.Remove(key);
                        FileInfo file = new FileInfo(path);
                        if (file.Exists)
                        {
                            // Clearing the attributes lets a read-only file be deleted; otherwise
                            // FileInfo.Delete throws UnauthorizedAccessException on it.
                            file.Attributes = FileAttributes.Normal;
                            file.Delete();
                        }

                    }
                }
                catch (Exception ex)
                {
                    logger.WriteTraceLog(LogLevel.Error, ex.Message);
                    throw ex;
                }
            }
            return obj;
        }

        /// <summary>
        /// 当前缓存实体的个数
        /// </summary>
        /// <param name="regionName"></param>
        /// <returns></returns>
        public override long GetCount(string regionName = null)
        {
            // Counts index entries, including expired ones that no Get has removed yet.
            return currentCache.Count;
        }

        public override System.Runtime.Caching.DefaultCacheCapabilities DefaultCacheCapabilities
        {
            get { throw new NotSupportedException(); }
        }

        public override string Name
        {
            get { return currentCache.CahceName; }
        }

        public override object this[string key]
        {
            get
            {
                // Returns the key's FileCache_Model metadata, or null, rather than the stored
                // value.
                return currentCache[key];
            }
            set
            {

            }
        }
    }
}
