/*
 * In-memory index for one named file cache: it maps keys to their FileCache_Model metadata and
 * holds the root path and subfolder count that FileCache uses to place files. For an absent key,
 * lookups return null and Remove does nothing, while Add throws on a key that is already present.
 */
using System.Collections.Generic;

namespace VALRELIO.Runtime.Common.Cache
{
    public class FileCacheItem
    {
        public FileCacheItem(string name)
        {
            _cahceName = name;
        }

        /// <summary>
        /// 缓存对象池
        /// </summary>
        private Dictionary<string, FileCache_Model> instances = new Dictionary<string, FileCache_Model>();

        /// <summary>
        /// Relative to the web root or the application base directory, as resolved by
        /// DirectoryHelper.GetMapPath.
        /// </summary>
        private string _cachePath = "/FileCache/";

        public string CahceName
        {
            get { return _cahceName; }
        }

        /// <summary>
        /// Number of hashed subfolders that spread the files out; 0 disables that level.
        /// </summary>
        private int _cacheSubDirs = 1000;

        private string _cahceName = "Default";

        public int Count
        {
            get { return instances.Count; }
        }

        public void Add(string key, FileCache_Model model)
        {
            instances.Add(key, model);
        }

        public string CachePath
        {
            get { return _cachePath; }
            set { _cachePath = value; }
        }

        public int CacheSubDirs
        {
            get { return _cacheSubDirs; }
            set { _cacheSubDirs = value; }
        }

        public bool Contains(string key)
        {
            if (instances.ContainsKey(key))
            {
                return true;
            }
            return false;
        }

        public FileCache_Model this[string key]
        {
            get
            {
                if (instances.ContainsKey(key))
                {
                    return instances[key];
                }
                else
                {
                    return null;
                }
            }
        }

        public void Remove(string key)
        {
            if (instances.ContainsKey(key))
            {
                instances.Remove(key);
            }
        }
    }

}
