/*
 * Default session adapter that builds a new SessionContext on every call, with a fixed language, a
 * fresh hyphen-free GUID as the context key, and either a fixed user id or the given userId as
 * text.
 */
using System;

namespace VALRELIO.Runtime.Common.Context
{
    internal class InternalSessionContextAdapter : ISessionContextAdapter2
    {
        #region ISessionContextAdapter Members

        public string GetSessionKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        public SessionContext GetSessionContext()
        {
            return new SessionContext("1111", 2052, GetSessionKey());
        }
        #endregion

        public SessionContext GetSessionContext(long userId, string userCode)
        {
            return new SessionContext(userId.ToString(), 2052, GetSessionKey());
        }
    }
}
