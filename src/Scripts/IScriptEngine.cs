using System.Collections.Generic;
using System;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本引擎
    /// </summary>
    public interface IScriptEngine
    {
        /// <summary>
        /// 注入对象到脚本引擎中，使得脚本中可以直接访问该对象
        /// </summary>
        /// <param name="name">对象名称</param>
        /// <param name="value">对象</param>
        /// <returns>脚本引擎</returns>
        IScriptEngine SetParameter(string name, object value);

        /// <summary>
        /// 注入对象到脚本引擎中，使得脚本中可以直接访问该对象
        /// </summary>
        /// <param name="map">投入的对象集合</param>
        /// <returns>脚本引擎</returns>
        IScriptEngine SetParameters(IDictionary<string,object> map);

        /// <summary>
        /// 设置脚本函数
        /// </summary>
        /// <param name="name">函数名称</param>
        /// <param name="function">脚本函数的值</param>
        /// <param name="parameters">函数参数名称列表</param>
        /// <returns>脚本引擎</returns>
        IScriptEngine SetFunction(string name, string function, IList<string> parameters);

        /// <summary>
        /// 设置脚本函数
        /// </summary>
        /// <param name="name">函数名称</param>
        /// <param name="function">函数委托实例</param>
        /// <returns>脚本引擎</returns>
        IScriptEngine SetFunction(string name, Delegate function);

        /// <summary>
        /// 设置CLR方法到脚本引擎中
        /// </summary>
        /// <param name="name">脚本调用名称</param>
        /// <param name="typeName">方法所属类的类名</param>
        /// <param name="methodName">方法的名称</param>
        /// <param name="isStatic">是否是静态方法</param>
        /// <returns>脚本引擎</returns>
        IScriptEngine SetFunction(string name, string typeName, string methodName, bool isStatic);

        /// <summary>
        /// 检查脚本是否存在错误
        /// </summary>
        /// <param name="scripts">脚本文本内容</param>
        /// <param name="errors">错误信息</param>
        /// <returns>是否存在错误</returns>
        bool HasErrors(string scripts, out string errors);

        /// <summary>
        /// Unlike the Set methods above, which return the engine for chaining, this returns an
        /// ICompiledScript bound to this engine that can be run repeatedly with different contexts.
        /// </summary>
        ICompiledScript Compile(string script);

        /// <summary>
        /// The effect of debug is defined by the engine implementation.
        /// </summary>
        ICompiledScript Compile(string script, bool debug);

        /// <summary>
        /// Compiles and runs in one call; the context supplies the parameters visible to the
        /// script.
        /// </summary>
        object Run(IScriptContext context, string script);

        /// <summary>
        /// unwrap has the same meaning as in ICompiledScript.Run.
        /// </summary>
        object Run(IScriptContext context, string script, bool unwrap);
    }
}
