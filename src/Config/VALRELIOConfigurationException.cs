/*
 * Configuration error type built on VALRELIORuntimeException, carrying an error code, optional
 * parameters and an optional inner exception, and reporting CFG as its code prefix.
 */
using System;

using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Config
{
	public class VALRELIOConfigurationException : VALRELIORuntimeException
	{
        private const string PREFIX = "CFG";

        /// <summary>
        /// Passing null for the params array hands the base a null array, not an array holding one
        /// null.
        /// </summary>
        public VALRELIOConfigurationException(string errorCode)
            : this(errorCode, null)
        {
        }

        public VALRELIOConfigurationException(string errorCode, params object[] parameters)
            : base(errorCode, parameters)
        {

        }

        public VALRELIOConfigurationException(Exception innerException, string errorCode)
            : base(innerException, errorCode, null)
        {

        }

        public VALRELIOConfigurationException(Exception innerException, string errorCode, params object[] parameters)
            : base(innerException, errorCode, parameters)
        {

        }

        protected override string ErrorCodePrefix
        {
            get
            {
                return PREFIX;
            }
        }
    }
}
