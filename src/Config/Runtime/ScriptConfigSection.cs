/*
 * Configures scripting: global variables, CLR function bindings, script-defined functions, named
 * engines that each have their own sets of these, and the assemblies that hold script functions.
 * Variables, functions and engines live in KeyedCollection subclasses keyed by Name, so each name
 * appears at most once in a collection. Merging another section replaces same-named variables and
 * script functions with the incoming ones and appends its assemblies. CLR functions and engines
 * are left unchanged by the merge.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{

    /// <summary>
    /// 脚本配置节点
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.SCRIPT_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.SCRIPT_SECTION)]
    public class ScriptConfigSection:VALRELIOConfigurationSection
    {
        /// <summary>
        /// Every list is created up front, so a section that leaves one out holds an empty list.
        /// </summary>
        public ScriptConfigSection()
        {
            Variables = new KeyScriptVariableCollection();
            ClrFunctions = new KeyScriptClrFunctionCollection();
            ScriptFunctions = new KeyScriptScriptFunctionCollection();
            // DoMerge never touches Engines, so a merge keeps only this section's engines.
            Engines = new KeyScriptEngineCollection();
            ScriptAssemblies = new List<ScriptAssembly>();
        }

        /// <summary>
        /// The argument must be a ScriptConfigSection; the direct cast throws InvalidCastException
        /// otherwise.
        /// </summary>
        protected override void DoMerge(VALRELIOConfigurationSection section)
        {
            var other = (ScriptConfigSection)section;
            foreach (var variable in other.Variables)
            {
                // The remove must come before the add because Add throws on a name already
                // present; Remove does nothing when the name is new. The replaced item moves to
                // the end, so existing [x, y] merged with incoming [x'] becomes [y, x'].
                Variables.Remove(variable.Name);
                Variables.Add(variable);
            }
            foreach (var function in other.ScriptFunctions)
            {
                // Script functions follow the same replace-by-name rule as variables.
                ScriptFunctions.Remove(function.Name);
                ScriptFunctions.Add(function);
            }
            // Assemblies are appended with no check on name, so an assembly listed in both
            // sections appears twice.
            ScriptAssemblies.AddRange(other.ScriptAssemblies);
        }

        public override string SectionName
        {
            get { return SectionUtil.SCRIPT_SECTION; }
        }
        /// <summary>
        /// 平台脚本变量
        /// </summary>
        [XmlArray("variables"),XmlArrayItem("variable")]
        public KeyScriptVariableCollection Variables { get; set; }
        /// <summary>
        /// 平台Clr函数定义
        /// </summary>
        [XmlArray("clrFunctions"), XmlArrayItem("clrFunction")]
        public KeyScriptClrFunctionCollection ClrFunctions { get; set; }
        /// <summary>
        /// 平台脚本函数定义
        /// </summary>
        [XmlArray("scriptFunctions"),XmlArrayItem("scriptFunction")]
        public KeyScriptScriptFunctionCollection ScriptFunctions { get; set; }
        /// <summary>
        /// 脚本引擎集配置
        /// </summary>
        [XmlArray("engines"), XmlArrayItem("engine")]
        public KeyScriptEngineCollection Engines { get; set; }

        /// <summary>
        /// A plain list rather than a keyed collection, so duplicate entries are allowed.
        /// </summary>
        [XmlArray("scriptAssemblies"),XmlArrayItem("scriptAssembly")]
        public List<ScriptAssembly> ScriptAssemblies { get; set; }
   }

    /// <summary>
    /// 脚本引擎配置
    /// </summary>
    public class AppScriptEngine
    {
        /// <summary>
        /// Each engine gets its own empty collections, separate from the section-level ones.
        /// Security is false when the security element is absent.
        /// </summary>
        public AppScriptEngine()
        {
            Variables = new KeyScriptVariableCollection();
            ClrFunctions = new KeyScriptClrFunctionCollection();
            ScriptFunctions = new KeyScriptScriptFunctionCollection();
        }

        /// <summary>
        /// 引擎名称
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// 引擎是否启用安全
        /// </summary>
        [XmlElement("security")]
        public bool Security { get; set; }
        /// <summary>
        /// 引擎使用变量集
        /// </summary>
        [XmlArray("variables"), XmlArrayItem("variable")]
        public KeyScriptVariableCollection Variables { get; set; }
        /// <summary>
        /// 引擎使用Clr函数集
        /// </summary>
        [XmlArray("clrFunctions"), XmlArrayItem("clrFunction")]
        public KeyScriptClrFunctionCollection ClrFunctions { get; set; }
        /// <summary>
        /// 引擎使用脚本函数及
        /// </summary>
        [XmlArray("scriptFunctions"), XmlArrayItem("scriptFunction")]
        public KeyScriptScriptFunctionCollection ScriptFunctions { get; set; }
    }

    /// <summary>
    /// 脚本函数定义
    /// </summary>
    [XmlType("scriptFunction")]
    public class AppScriptFunction
    {
        /// <summary>
        /// Holds formal parameter names in document order. It starts empty, so a function without
        /// args has no arguments rather than null.
        /// </summary>
        public AppScriptFunction()
        {
            Arguments = new List<string>();
        }

        /// <summary>
        /// 脚本函数名称
        /// </summary>
        [XmlElement("name")]
        public string Name { set; get; }

        /// <summary>
        /// 脚本函数的形式参数名称
        /// </summary>
        [XmlArray("args"), XmlArrayItem("arg")]
        public List<string> Arguments { set; get; }

        /// <summary>
        /// 脚本函数体
        /// </summary>
        [XmlElement("body")]
        public CDATAString FunctionBody { set; get; }
    }

    /// <summary>
    /// Clr函数标识定义
    /// </summary>
    [XmlType("clrFunction")]
    public class AppClrFunction
    {
        /// <summary>
        /// Defaults IsStatic to true, so a clrFunction without an isStatic element counts as
        /// static; only an explicit false marks it as an instance method.
        /// </summary>
        public AppClrFunction()
        {
            IsStatic = true;
        }

        /// <summary>
        /// 函数标识名称
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }
        /// <summary>
        /// 函数的声名类型全路径名
        /// </summary>
        [XmlElement("declaringType")]
        public string DeclaringType { get; set; }
        /// <summary>
        /// 方法名称
        /// </summary>
        [XmlElement("methodName")]
        public string MethodName { get; set; }
        ///<summary>
        /// 是否是静态方法
        /// </summary>
        [XmlElement("isStatic")]
        public bool IsStatic { get; set; }
    }

    /// <summary>
    /// 脚本变量定义
    /// </summary>
    [XmlType("variable")]
    public class AppVariable
    {
        /// <summary>
        /// 变量名称
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }
        /// <summary>
        /// 变量值的类型全路径名
        /// </summary>
        [XmlElement("typeName")]
        public string TypeName { get; set; }
        /// <summary>
        /// 变量值
        /// </summary>
        [XmlElement("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// 脚本函数所在程序集
    /// </summary>
    [XmlType("scriptAssembly")]
    public class ScriptAssembly
    {
        /// <summary>
        /// 程序集文件路径
        /// </summary>
        [XmlElement("path")]
        public string Path { get; set; }
        /// <summary>
        /// 程序集名称
        /// </summary>
        [XmlElement("assemblyName")]
        public string AssemblyName { get; set; }
    }

    #region KeyScriptCollection

    /// <summary>
    /// 变量集合
    /// </summary>
    public class KeyScriptVariableCollection : KeyedCollection<string, AppVariable>
    {
        /// <summary>
        /// Each keyed collection here uses the item's Name as its key. So a lookup such as
        /// Variables["x"] finds the variable named x, and adding a second item with that name
        /// throws ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(AppVariable item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// Clr函数集
    /// </summary>
    public class KeyScriptClrFunctionCollection : KeyedCollection<string, AppClrFunction>
    {
        protected override string GetKeyForItem(AppClrFunction item)
        {
            // CLR functions are keyed by Name, not by DeclaringType or MethodName, so the same
            // method can be bound under two different names.
            return item.Name;
        }
    }


    /// <summary>
    /// 脚本函数集合
    /// </summary>
    public class KeyScriptScriptFunctionCollection : KeyedCollection<string, AppScriptFunction>
    {
        protected override string GetKeyForItem(AppScriptFunction item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// 脚本引擎集合
    /// </summary>
    public class KeyScriptEngineCollection : KeyedCollection<string, AppScriptEngine>
    {
        /// <summary>
        /// Engines are looked up by their name attribute.
        /// </summary>
        protected override string GetKeyForItem(AppScriptEngine item)
        {
            return item.Name;
        }
    }

    #endregion

   
}
