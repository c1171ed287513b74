/*
 * Builds a filter from a type name by calling that type's constructor with the condition string.
 */
using System;

namespace VALRELIO.Runtime.Common.Logging.Filters
{
    /// <summary>
    /// 自定义过滤器
    /// </summary>
    internal class DefaultVALRELIOFilterFactory
    {
        /// <summary>
        /// 创建GTP过滤器
        /// </summary>
        /// <param name="condition">过滤器条件</param>
        /// <param name="type">过滤器类型</param>
        /// <returns>过滤器</returns>
        public IGTPFilter CreateVALRELIOFilter(string condition,string type)
        {
            // Type.GetType returns null when it cannot find the name. That case, a failing
            // constructor, or a type that is not an IGTPFilter all end in null rather than an
            // exception.
            var t = Type.GetType(type);
            if(t != null)
            {
                try
                {
                    return Activator.CreateInstance(t, condition) as IGTPFilter;
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
    }
}
