/*
 * A DataContextDictionary with no members of its own; the protected constructor lets
 * BinaryFormatter rebuild it, so Clone returns an ApplicationContext.
 */
using System;
using System.Runtime.Serialization;

namespace VALRELIO.Runtime.Common.Context
{
    /// <summary>
    /// 应用数据访问上下文
    /// </summary>
    [Serializable]
    public class ApplicationContext : DataContextDictionary
    {
        public ApplicationContext()
        {
        }

        protected ApplicationContext(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
