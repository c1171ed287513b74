/*
 * Turns a static method marked with ScriptAttribute into a delegate and registers it under the
 * attribute's FunctionName. With no engine names it goes on the manager as a function for every
 * engine; otherwise it is set on each named engine in turn.
 */
using System;
using System.Reflection;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 将标记为<see cref="ScriptAttribute"/>的静态方法注册为脚本函数
    /// </summary>
    public static class ScriptFunctionUtils
    {
        /// <summary>
        /// 自定义脚本函数注册委托，设置后每注册一个脚本函数都会调用它
        /// </summary>
        public static Action<MethodInfo, ScriptAttribute> RegisterScriptFunctionDelegate;

        /// <summary>
        /// 注册脚本函数
        /// </summary>
        /// <param name="mi">静态方法</param>
        /// <param name="scriptFunction">脚本函数标记</param>
        /// <param name="engineNames">脚本引擎名称；为空时注册为所有引擎的全局函数</param>
        public static void RegisterScriptFunction(MethodInfo mi, ScriptAttribute scriptFunction, string[] engineNames)
        {
            // CreateDelegate throws ArgumentException when the method's signature does not match
            // the delegate type that GetDelegateType derives from it. In that case no engine is
            // touched.
            Delegate function = Delegate.CreateDelegate(ScriptEngine.GetDelegateType(mi), mi);
            if (engineNames == null || engineNames.Length == 0)
            {
                ScriptEngineManager.Manager.SetFunction(scriptFunction.FunctionName, function);
                return;
            }
            // The same delegate instance is shared by all the named engines.
            foreach (string engineName in engineNames)
            {
                ScriptEngineManager.Manager.GetScriptEngine(engineName).SetFunction(scriptFunction.FunctionName, function);
            }
        }
    }
}
