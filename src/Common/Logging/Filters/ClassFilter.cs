/*
 * Filter that passes a record when the full name of its type, or of any base type, matches one of
 * the semicolon-separated conditions. Also defines the factory that builds this filter from a
 * condition string.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Common.Logging.Filters
{
    /// <summary>
    /// 类名权限过滤器
    /// </summary>
    internal class ClassFilter : AbstractVALRELIOFilter
    {
        private string[] conditions;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="condition"></param>
        public ClassFilter(string condition)
        {
            conditions = GetArray(condition);
        }

        /// <summary>
        /// 能否记录特定日志
        /// </summary>
        /// <returns></returns>
        public override bool EnableLog(FilterContext context)
        {
            // Example: for C deriving from B deriving from Exception, the list holds the full
            // names of C and B. A null context type leaves the list empty, so nothing passes.
            List<string> listType = new List<string>();
            GetInheritClass(listType,context.Type);
            
            return EnablePass(conditions, listType.ToArray());
        }

        /// <summary>
        /// 收集类型及其基类的全名。
        /// </summary>
        /// <param name="listType"></param>
        /// <param name="type"></param>
        private void GetInheritClass(List<string> listType,Type type)
        {
            // 是对象，但是不是object， Exception， ApplicationException
            if(type != null && type != typeof(Object) && type != typeof(Exception) && type != typeof(ApplicationException))
            {
                // Recursion stops at null, object, Exception or ApplicationException, so those
                // roots never enter the list.
                listType.Add(type.FullName);
                GetInheritClass(listType, type.BaseType);   
            }
        }
    }

    /// <summary>
    /// 类名过滤器工厂
    /// </summary>
    class ClassVALRELIOFilterFactory : AbstractVALRELIOFilterFactory
    {
        /// <summary>
        /// 创建GTP过滤器
        /// </summary>
        /// <param name="condition">过滤器条件</param>
        /// <returns>过滤器</returns>
        public override IGTPFilter CreateVALRELIOFilter(string condition)
        {
            return new ClassFilter(condition);
        }
    }
}
