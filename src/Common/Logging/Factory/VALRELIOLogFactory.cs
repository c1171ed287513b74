/*
 * Hands out one IGTPLog per name, creating it on first request and caching it in a Hashtable for
 * later calls. Lookups first read the table without a lock and lock only to create, re-checking
 * inside the lock so that two threads asking for the same new name end up with the same instance.
 */
using System;
using System.Collections;

namespace VALRELIO.Runtime.Common.Logging.Factory
{

    /// <summary>
    /// valrelio log工厂类
    /// </summary>
    public class VALRELIOLogFactory
    {
        public VALRELIOLogFactory()
        {
            // Hashtable allows many readers alongside one writer, which the unlocked first read
            // relies on.
            this._cachedValrelioLog = new Hashtable();
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        protected void ClearLoggerCache()
        {
            // Locks on the table itself, the same object the creation path locks, so a clear and
            // an add never interleave.
            lock (this._cachedValrelioLog)
            {
                this._cachedValrelioLog.Clear();
            }
        }

        private IGTPLog GetInnerValrelioLog(string name)
        {
            // The fast path reads without a lock; a hit returns the cached instance directly.
            IGTPLog myReturn = _cachedValrelioLog[name] as IGTPLog;

            if (myReturn == null)
            {
                lock (_cachedValrelioLog)
                {
                    // Re-checked after taking the lock, since another thread may have added the
                    // name in between.
                    myReturn = _cachedValrelioLog[name] as IGTPLog;

                    if (myReturn != null)
                    {
                        return myReturn;
                    }

                    myReturn = CreateValrelioLog(name);
                    
                    if (myReturn == null)
                    {
                        // A null from the creation method is refused instead of being cached.
                        throw new ArgumentException($"{GetType().FullName} returned null on creating ValrelioLog instance for name {name}");
                    }
                    _cachedValrelioLog.Add(name, myReturn);
                }
            }

            return myReturn;
        }

        /// <summary>
        /// 获取GtpLogger客户端对象。
        /// </summary>
        /// <param name="name">日志对象名。</param>
        /// <returns>ValrelioLogger客户端对象。</returns>
        public IGTPLog GetValrelioLog(string name)
        {
            return this.GetInnerValrelioLog(name);
        }

        /// <summary>
        /// 获取GtpLogger客户端对象。
        /// </summary>
        /// <param name="type">运行时类型对象。</param>
        /// <returns>ValrelioLogger客户端对象。</returns>
        public IGTPLog GetValrelioLog(Type type)
        {
            // Keyed by FullName, so GetValrelioLog(typeof(X)) and GetValrelioLog with X's full
            // name as text return the same cached instance.
            return this.GetInnerValrelioLog(type.FullName);
        }

        private IGTPLog CreateValrelioLog(string name)
        {
            return new VALRELIOLog(name);
        }

        /// <summary>
        /// 缓存GTP log
        /// </summary>
        private Hashtable _cachedValrelioLog;
    }

}
