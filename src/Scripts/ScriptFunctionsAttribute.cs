/*
 * Marks a class whose static methods with ScriptAttribute are picked up by the manager's assembly
 * scan, and names the engines those functions are meant for.
 */
using System;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 标记脚本函数集所支持的脚本引擎名称
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = false)]
    public class ScriptFunctionsAttribute : Attribute
    {
        private string[] _scriptEngineNames;

        /// <summary>
        /// 获取脚本引擎命名集
        /// </summary>
        public string[] ScriptEngineNames
        {
            get { return _scriptEngineNames; }
        }

        /// <summary>
        /// 创建新的脚本引擎命名集
        /// </summary>
        /// <param name="scriptEngineNames">脚本引擎名称的数组</param>
        public ScriptFunctionsAttribute(params string[] scriptEngineNames)
        {
            // With no arguments, params supplies an empty array, not null.
            _scriptEngineNames = scriptEngineNames;
        }

    }
}
