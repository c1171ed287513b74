/*
 * Base for log filters that decide from a FilterContext whether a record is logged. A condition
 * string is split on semicolons into patterns, and the EnablePass overloads fan out so that a
 * record passes if any input value matches any pattern. A pattern is an exact string, a wildcard
 * pattern anchored at both ends, or a "**"-prefixed pattern anchored only at the end. In patterns,
 * * and ? expand to runs of letters, digits, underscores and dots.
 */
using System.Text.RegularExpressions;

namespace VALRELIO.Runtime.Common.Logging.Filters
{
  
    /// <summary>
    /// 权限过滤器
    /// </summary>
    internal abstract class AbstractVALRELIOFilter : IGTPFilter
    {
        /// <summary>
        /// Wildcards match only letters, digits, underscore and dot, so * never spans other
        /// characters such as + or `.
        /// </summary>
        private static string _anyCharsPattern = "[_0-9a-zA-Z.]*";
        private static string _oneCharPattern = "[_0-9a-zA-Z.]{1}";
        private static char _conditionSplit = ';';

        /// <summary>
        /// 是否启用过滤日志
        /// </summary>
        /// <param name="context">过滤器对象</param>
        /// <returns>是否启用过滤日志</returns>
        public abstract bool EnableLog(FilterContext context);

        /// <summary>
        /// 将value转为字符串数组
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>字符串数组</returns>
        protected string[] GetArray(string value)
        {
            // Empty pieces are dropped, so "A;;B;" gives A and B. Null input returns null, which
            // makes the EnablePass overloads return false.
            if(value != null)
                return value.Split(new[]{_conditionSplit}, System.StringSplitOptions.RemoveEmptyEntries);
            return null;
        }

        /// <summary>
        /// 只要inputValues值中有1个，符合过滤条件，然后才返回true
        /// </summary>
        /// <param name="conditions">过滤器条件</param>
        /// <param name="inputValues">过滤值</param>
        /// <returns>是否需要过去得过滤值</returns>
        protected bool EnablePass(string[] conditions, string[] inputValues)
        {
            // Null arrays mean no match, and an empty array likewise yields false; neither means
            // pass-all.
            if(conditions != null && inputValues != null)
            {
                foreach (var inputValue in inputValues)
                {
                    if (EnablePass(conditions, inputValue))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// condition中有任意一个满足条件，就返回true
        /// </summary>
        /// <param name="conditions">过滤器条件</param>
        /// <param name="inputValue">过滤值</param>
        /// <returns>是否需要过去得过滤值</returns>
        protected bool EnablePass(string[] conditions, string inputValue)
        {
            if(conditions != null)
            {
                foreach (var condition in conditions)
                {
                    if (EnablePass(condition, inputValue))
                        return true;
                    
                }
            }
            return false;
        }

        /// <summary>
        /// 判断输入类型是否满足过滤条件
        /// </summary>
        /// <param name="condition">过滤器条件</param>
        /// <param name="inputValue">过滤值</param>
        /// <returns>是否需要过去得过滤值</returns>
        protected bool EnablePass(string condition, string inputValue)
        {
            // A null condition or a null input never matches.
            if(condition != null && inputValue != null)
            {
                // A "**" prefix turns the rest into a case-insensitive regex anchored only at the
                // end. Example: "**Data.*" matches "VALRELIO.Data.Foo".
                if (condition.StartsWith("**"))
                {
                    condition = condition.Substring(2);
                    string pattern = condition.Replace("*", _anyCharsPattern).Replace("?", _oneCharPattern) + "$";//向后匹配
                    // Only this branch ignores case; the wildcard and exact branches are
                    // case-sensitive.
                    return Regex.IsMatch(inputValue, pattern, RegexOptions.IgnoreCase);
                }
                else if (condition.Contains("*") || condition.Contains("?"))
                    return Regex.IsMatch(inputValue, "^" + condition.Replace("*", _anyCharsPattern).Replace("?", _oneCharPattern) + "$");
                // Reached only when there is no wildcard: plain case-sensitive equality. The
                // wildcard branch above anchors with ^ and $, so "A.?" matches "A.B" but not
                // "A.BC" or "a.B".
                return condition == inputValue;
            }
            return false;
        }
    }
}
