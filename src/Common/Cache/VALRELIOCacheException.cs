/*
 * Runtime exception for cache failures, whose error codes are always reported under the fixed
 * "CACHE" prefix, so code X formats as "CACHE_X".
 */
using VALRELIO.Runtime.Common;
using System;

namespace VALRELIO.Runtime.Common.Cache
{
    public class VALRELIOCacheException : VALRELIORuntimeException
    {
        private const string PREFIX = "CACHE";

        /// <summary>
        /// Passing null as the params array leaves parameters null, which the base then stores as
        /// an empty array.
        /// </summary>
        public VALRELIOCacheException(string errorCode)
            : this(errorCode, null)
        {
        }

        public VALRELIOCacheException(string errorCode, params object[] parameters)
            : base(errorCode, parameters)
        {
        }

        public VALRELIOCacheException(Exception innerException , string errorCode)
            : base(innerException, errorCode, null)
        {
        }

        public VALRELIOCacheException(Exception innerException, string errorCode, params object[] parameters)
            : base(innerException, errorCode, parameters)
        {
        }

        protected override string ErrorCodePrefix
        {
            get { return PREFIX; }
        }
    }
}
