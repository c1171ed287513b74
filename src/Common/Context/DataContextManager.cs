/*
 * Keeps per-thread request and session contexts in [ThreadStatic] fields, so each thread sees its
 * own pair, while the request-id counter and the session adapter are shared by all threads. A
 * RequestContext draws its id from GetNewRequestId when it is constructed. The Create* methods
 * install a context as the thread's current one. The initialize path stamps the culture and start
 * time, then asks the adapter for a SessionContext and stores it for the thread. Assigning
 * RequestContext also resets the per-thread scope counters used by ScopeEnter and ScopeLeave, so
 * scope nesting is counted per request.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Common.Context
{
    /// <summary>
    /// 数据上下文的线程静态属性宿主。
    /// </summary>
    public class DataContextManager
    {
        /// <summary>
        /// Shared by all threads. SetRequestSequence writes it directly and GetNewRequestId
        /// increments it atomically, so after SetRequestSequence(1000) the next id issued is 1001.
        /// </summary>
        internal static long _requestSequenceSeed = 0;

        /// <summary>
        /// Supplies session contexts. The static constructor installs a default and
        /// SetSessionAdapter can replace it; null is accepted because the initialize callbacks
        /// check for it.
        /// </summary>
        private static ISessionContextAdapter _adapter;

        /// <summary>
        /// 设置请求编号序列标记。
        /// </summary>
        /// <param name="sequenceSeed"></param>
        public static void SetRequestSequence(long sequenceSeed)
        {
            _requestSequenceSeed = sequenceSeed;
        }

        /// <summary>
        /// Runs before first use of any static member, so a default adapter is in place even if
        /// SetSessionAdapter is never called.
        /// </summary>
        static DataContextManager()
        {
            SetSessionAdapter(new InternalSessionContextAdapter());
        }

        /// <summary>
        /// 设置会话基础设施适配器实现。
        /// </summary>
        /// <param name="adapter"></param>
        public static void SetSessionAdapter(ISessionContextAdapter adapter)
        {
            _adapter = adapter;
        }

        internal static long GetNewRequestId()
        {
            // Interlocked keeps ids unique when several threads create contexts at once; a plain
            // ++ could hand two threads the same id.
            return System.Threading.Interlocked.Increment(ref _requestSequenceSeed);
        }

        /// <summary>
        /// [ThreadStatic] fields start as null on every thread, and a field initializer would run
        /// only for the first thread, which is why the getters below create values lazily.
        /// </summary>
        [ThreadStatic]
        private static RequestContext _requestContext;

        [ThreadStatic]
        private static SessionContext _sessionContext;

        /// <summary>
        /// 获取线程静态请求上下文，该上下文必须有http模块或应用管理者初始化。
        /// </summary>
        /// <returns></returns>
        public static RequestContext PeekRequestContext()
        {
            // Unlike the RequestContext getter this never creates a context, so it returns null on
            // a thread that has none.
            return _requestContext;
        }

        /// <summary>
        /// 获取或设置当前请求的上下文。
        /// </summary>
        public static RequestContext RequestContext
        {
            get
            {
                if (_requestContext == null)
                {
                    // Outside thread-local mode the getter returns null instead of creating a
                    // context. This lazy path writes the field directly, so it leaves _scopes
                    // untouched.
                    if (RuntimeResolver.ThreadLocalMode)
                    {
                        _requestContext = new RequestContext();
                    }
                }

                return _requestContext;
            }
            set
            {
                _requestContext = value;
                // Each newly assigned request context starts with empty scope counts, so nesting
                // left over from an earlier request on the same thread is dropped.
                _scopes = new Dictionary<string, ScopeRef>();
            }
        }

        public static SessionContext SessionContext
        {
            get
            {
                if (_sessionContext == null)
                {
                    if (RuntimeResolver.ThreadLocalMode)
                    {
                        // Fallback session for thread-local mode, with a fixed user id and
                        // language and a new random key per thread.
                        _sessionContext=new SessionContext("0", 2052, Guid.NewGuid().ToString("N"));
                    }
                }
                return _sessionContext;
            }
            set
            {
                _sessionContext = value;
            }
        }

        /// <summary>
        /// 创建新的Process请求数据上下文对象。
        /// </summary>
        /// <returns></returns>
        public static RequestContext CreateNewEmptyRequestContext()
        {
            RequestContext reqCtx = new RequestContext();
            // Assigning through the property rather than the field installs the context for this
            // thread and also clears the scope counters.
            RequestContext = reqCtx;
            return reqCtx;
        }

        /// <summary>
        /// 创建新的Process请求数据上下文对象。
        /// </summary>
        /// <returns></returns>
        public static RequestContext CreateNewEmptyRequestContext(long requestId)
        {
            RequestContext reqCtx = new RequestContext();
            // The constructor has already drawn an id from the sequence, and this line overwrites
            // it, so the counter still advances by one.
            reqCtx.RequestId = requestId;
            RequestContext = reqCtx;
            return reqCtx;
        }

        /// <summary>
        /// 初始化Process请求数据上下文对象，主要是设置一些必要属性。
        /// </summary>
        /// <param name="reqCtx">请求数据上下文。</param>
        [Obsolete]
        public static void InitializeRequestContext(RequestContext reqCtx)
        {
            // Uses the adapter method that takes no user; a null adapter makes the callback return
            // null, leaving the thread's session unchanged.
            DoInitializeRequestContext(reqCtx, () =>
            {
                SessionContext sessionContext = null;
                var adapter = _adapter;
                if (adapter != null)
                    sessionContext = adapter.GetSessionContext();

                return sessionContext;
            });
        }

        private static void DoInitializeRequestContext(RequestContext reqCtx, Func<SessionContext> callback)
        {
            // The thread culture's LCID is the fallback language, kept only when the callback
            // returns no session.
            reqCtx.ClientLangID = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
            // Local wall-clock time from DateTime.Now, not UTC.
            reqCtx.ProcessStartTime = DateTime.Now;
            var sessionContext = callback();
            if (sessionContext != null)
            {
                // The returned session becomes the thread's SessionContext, and its LangID
                // overrides the culture value set above.
                SessionContext = sessionContext;
                reqCtx.ClientLangID = sessionContext.LangID;
            }
                
        }

        /// <summary>
        /// 创建新的Process请求数据上下文对象并对它进行初始化。
        /// </summary>
        /// <returns></returns>
        public static RequestContext CreateNewRequestContext()
        {
            // The getter may return an existing context or lazily create one in thread-local mode.
            // This method therefore reuses any context already on the thread, and only a null
            // result leads to a new one.
            var reqCtx = RequestContext;
            if (reqCtx == null)
            {
                reqCtx = new RequestContext();
                RequestContext = reqCtx;
            }

            InitializeRequestContext(reqCtx);
            return reqCtx;
        }

        internal static RequestContext CreateNewRequestContext(long userId, string userCode)
        {
            var reqCtx = RequestContext;
            if (reqCtx == null)
            {
                reqCtx = new RequestContext();
                RequestContext = reqCtx;
            }
            DoInitializeRequestContext(reqCtx, () =>
            {
                SessionContext sessionContext = null;
                // Only adapters implementing ISessionContextAdapter2 can build a session for a
                // given user. Any other adapter yields null here, and the thread's session is left
                // as it was.
                var adapter = _adapter as ISessionContextAdapter2;
                if (adapter != null)
                    sessionContext = adapter.GetSessionContext(userId, userCode);

                return sessionContext;
            });
            return reqCtx;
        }


        [ThreadStatic]
        private static Dictionary<string, ScopeRef> _scopes;

        /// <summary>
        /// A class rather than a struct, so Value++ on the instance from TryGetValue updates the
        /// stored entry in place; a struct copy would be changed and then lost.
        /// </summary>
        private class ScopeRef
        {
            public int Value;
        }

        private static Dictionary<string, ScopeRef> GetScopes()
        {
            if (_scopes == null)
            {
                _scopes = new Dictionary<string, ScopeRef>();
            }
            return _scopes;
        }

        /// <summary>
        /// Counts nested entries per name on this thread: the first Enter adds the name with count
        /// 1, and later ones increment it. A null name makes the dictionary throw.
        /// </summary>
        internal static void ScopeEnter(string scopeName)
        {
            ScopeRef sc;
            var  scopes = GetScopes();
            if (scopes.TryGetValue(scopeName, out sc))
            {
                sc.Value++;
            }
            else
            {
                sc = new ScopeRef { Value = 1 };
                scopes.Add(scopeName, sc);
            }
        }

        /// <summary>
        /// Example: Enter("a"), Enter("a"), Leave("a") leaves count 1. A second Leave removes the
        /// entry, and a third throws InvalidOperationException because the name is no longer
        /// present.
        /// </summary>
        internal static void ScopeLeave(string scopeName)
        {
            ScopeRef sc;
            var  scopes = GetScopes();
            if (scopes.TryGetValue(scopeName, out sc))
            {
                sc.Value--;
                if (sc.Value == 0)
                {
                    scopes.Remove(scopeName);
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
