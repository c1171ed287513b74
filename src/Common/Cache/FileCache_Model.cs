/*
 * Serializable metadata for one file cache entry: where its file lives, when it was created and
 * when it expires, plus an optional sliding span. FileCache keeps these in memory and reads
 * ExpirationTime and SlidingExpiration on every Get.
 */
using System;

namespace VALRELIO.Runtime.Common.Cache
{
    [Serializable]
    public class FileCache_Model
    {
        private DateTime _CreateTime;
        public DateTime CreateTime
        {
            set { _CreateTime = value; }
            get { return _CreateTime; }
        }
        private DateTimeOffset _ExpirationTime;
        /// <summary>
        /// 缓存失效时间
        /// </summary>
        public DateTimeOffset ExpirationTime
        {
            set { _ExpirationTime = value; }
            get { return _ExpirationTime; }
        }
        private TimeSpan _SlidingExpiration;
        /// <summary>
        /// 缓存滑动过期时间，为零时不滑动
        /// </summary>
        public TimeSpan SlidingExpiration
        {
            set { _SlidingExpiration = value; }
            get { return _SlidingExpiration; }
        }
        private string _filePath;
        /// <summary>
        /// 缓存文件路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }
    }
}
