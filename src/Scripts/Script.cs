/*
 * Defines the attribute that marks script function methods, the per-run parameter context, and the
 * manager that owns named script engines and the global parameters and functions they share. The
 * manager is a process-wide instance built by the static constructor, or a lazily built per-thread
 * instance when RuntimeResolver.ThreadLocalMode is set. InitScriptConfig reads the script
 * configuration section in a fixed order: it clears the manager, registers global variables, CLR
 * functions and script functions, scans the configured assemblies for marked methods, copies the
 * globals into every engine already registered, and then applies each engine entry's own values.
 * Contexts made by CreateContext carry per-run parameters plus the security and CLR-access flags
 * that an engine reads on each run.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using System.Reflection;
using System.IO;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 指示一个方法为脚本函数。在GTP中可以使用脚本求值器，其中支持自定义函数，如果定义了某些函数其中有些函数可以支持客户端/服务端在
    /// 不同脚本引擎中执行。比如计算器中使用的Jint引擎可以执行用C#、JavaScript编写的脚本函数，在SilverLight程序中运行的计算器
    /// 除了JavaScript表达式外还可以使用C#编写的脚本函数，将这些函数放置在当前程序集中，程序启动时会自动加入引擎中以Attribute方式标记函数就
    /// 基于跨脚本引擎。
    /// 
    /// 注意：跨脚本引擎的脚本函数支持注意以下约束：
    /// 
    /// 1）函数要标记为<seealso cref="ScriptAttribute"/>；
    ///    <code><![CDATA[
    ///    [Script("Sum")]
    ///    public static object Sum(params object[] values)
    ///    {
    ///        return Evaluator.GetCalculator().InvokeFunction("Sum", values);
    ///    }
    ///    ]]></code>
    ///    
    /// 2）函数参数数组最好以params object[]形式表示，这样可以支持参数个数可变而不用采用函数重载；
    /// 
    /// 3）函数的属性必须为public
    /// 
    /// 4）函数属性直接参数可以为int，string，double，bool类型；
    /// 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ScriptAttribute : Attribute
    {
        /// <summary>
        /// 获取函数名称
        /// </summary>
        private string _functionName;

        /// <summary>
        /// 获取函数名称
        /// </summary>
        public string FunctionName
        {
            get { return _functionName; }
        }

        /// <summary>
        /// (内部使用)
        /// 创建ScriptAttribute的实例
        /// </summary>
        public ScriptAttribute(string functionName)
        {
            _functionName = functionName;
        }
    }

    /// <summary>
    /// 脚本执行上下文
    /// </summary>
    internal class ScriptContext : IScriptContext
    {
        /// <summary>
        /// 存储脚本参数
        /// </summary>
        private IDictionary<string, object> _parameters;

        /// <summary>
        /// Defaults to false; the engine enables its security mode for a run only when a context is
        /// given and this flag is true.
        /// </summary>
        private bool _securityChecked;

        /// <summary>
        /// Defaults to false, so a run with this context has no CLR access unless the caller sets
        /// AllowClr; the engine grants CLR access when no context is passed at all.
        /// </summary>
        private bool _allowClr;

        /// <summary>
        /// 获取脚本的安全控制
        /// </summary>
        public bool SecurityChecked
        {
            get { return _securityChecked; }
            set { _securityChecked = value; }
        }

        public bool AllowClr
        {
            get
            {
                return _allowClr;
            }
            set
            {
                _allowClr = value;
            }
        }


        /// <summary>
        /// 创建 ScriptContext 实例
        /// </summary>
        public ScriptContext()
        {
            // New contexts start with no parameters, security off and CLR access off.
            _parameters = new Dictionary<string, object>();
            _securityChecked = false;
            _allowClr = false;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="value">值</param>
        public void SetParameter(string name, object value)
        {
            // The hook is read from ScriptEngineManager.Manager, so in thread-local mode it is the
            // current thread's manager's hook, which is null until set on that manager.
            var valueFunc = ScriptEngineManager.Manager.ParameterPrepareMethod;
            if (valueFunc != null)
            {
                value = valueFunc(value);
            }
            // Indexer assignment, so setting a name that already exists replaces its value instead
            // of throwing.
            _parameters[name] = value;
        }

        /// <summary>
        /// 批量设置参数
        /// </summary>
        /// <param name="map">参数和值的字典对象</param>
        public void SetParameters(IDictionary<string, object> map)
        {
            // A null or empty map is ignored; every entry goes through SetParameter so the prepare
            // hook is applied to each value.
            if (map == null || map.Count == 0)
                return;

            foreach (var entry in map)
            {
                SetParameter(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// 获取参数的值
        /// </summary>
        /// <param name="name">参数名</param>
        /// <returns>参数值</returns>
        public object GetParameter(string name)
        {
            // Returns null for a missing name, the same as for a name stored with a null value;
            // ContainsParameter tells the two cases apart.
            object actualValue;
            _parameters.TryGetValue(name, out actualValue);
            return actualValue;
        }

        /// <summary>
        /// 获取指定参数名称的值是否存在
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <returns><value>true</value>表示存在，其他值表示不存在</returns>
        public bool ContainsParameter(string name)
        {
            return _parameters.ContainsKey(name);
        }

        /// <summary>
        /// 删除参数
        /// </summary>
        /// <param name="name">参数名</param>
        public void RemoveParameter(string name)
        {
            _parameters.Remove(name);
        }

        /// <summary>
        /// 迭代参数
        /// </summary>
        /// <param name="callback">对每个参数名和值的回调</param>
        public void VisitParameters(Action<string, object> callback)
        {
            // Enumerates the live dictionary, so the callback must not set or remove parameters on
            // this context, or the enumeration throws InvalidOperationException.
            foreach (var entry in _parameters)
            {
                callback(entry.Key, entry.Value);
            }
        }
    }

    /// <summary>
    /// 脚本引擎管理器，可以注册脚本引擎以及全局参数
    /// </summary>
    /// <remarks>
    /// 使用此对象来配置现有的脚本引擎，包括获取引擎的默认引擎、命名引擎，设置全局参数等
    /// </remarks>
    public class ScriptEngineManager
    {
        private static readonly IGTPLog logger;

        /// <summary>
        /// Key under which the default engine is registered in the engine table.
        /// </summary>
        private const string DEFAULT = "default";

        /// <summary>
        /// Global parameters; InitGlobalScope copies them into an engine.
        /// </summary>
        private IDictionary<string, object> _parameters;

        /// <summary>
        /// Global functions by name; InitGlobalScope copies them into an engine.
        /// </summary>
        private IDictionary<string, ScriptFunction> _functions;

        /// <summary>
        /// Engines keyed by name; GetScriptEngine locks its SyncRoot when adding a missing one.
        /// </summary>
        private System.Collections.Hashtable _engines;

        #region 创建ScriptManager的方法

        //XPath脚本计算引擎的管理类实例
        private static ScriptEngineManager _manager;

        /// <summary>
        /// Per-thread manager used in thread-local mode; each thread gets its own manager with only
        /// a default engine, not the configured one.
        /// </summary>
        [ThreadStatic]
        //线程静态的ScriptEngineManager实例
        private static ScriptEngineManager _staticManager;

        /// <summary>
        /// 获取XPath脚本计算引擎的管理器
        /// </summary>
        public static ScriptEngineManager Manager
        {
            get
            {
                // In thread-local mode a manager is created lazily per thread and, as Initialize
                // does for the shared one, given its default engine.
                if (RuntimeResolver.ThreadLocalMode)
                {
                    // The field is [ThreadStatic], so each thread starts with null here and builds
                    // its own manager on first access.
                    if (_staticManager == null)
                    {
                        _staticManager = new ScriptEngineManager();
                        _staticManager.RegisterEngine(DEFAULT, _engineFactory.CreateEngine());
                    }
                    return _staticManager;
                }
                return _manager;
            }
        }

        #endregion

        #region 脚本引擎注册工厂

        /// <summary>
        /// Static, so the shared manager and every per-thread manager create engines through this
        /// same factory.
        /// </summary>
        private static IScriptEngineFactory _engineFactory; //创建生成当前实例的工厂实例

        private IObjectExtendedResolver _resolver;

        /// <summary>
        /// Null by default; when set, it rewrites each value given to a context's or engine's
        /// SetParameter before the value is stored.
        /// </summary>
        private Func<object, object> _parameterPrepareMethod;

        /// <summary>
        /// 创建表达式引擎管理器的实例
        /// </summary>
        private ScriptEngineManager()
        {
            // Fifty is only the initial capacity of the table, not a limit.
            _engines = new System.Collections.Hashtable(50);
            _parameters = new Dictionary<string, object>();
            _functions = new Dictionary<string, ScriptFunction>();
        }

        /// <summary>
        /// 清空设置，使用默认设置
        /// </summary>
        public void Clear()
        {
            // Drops every engine, global parameter and global function; engine references held
            // elsewhere still work but are no longer returned by name.
            _engines.Clear();
            _parameters.Clear();
            _functions.Clear();

            // The fresh default engine gets no globals here; InitScriptConfig copies them in
            // afterwards with InitGlobalScope.
            RegisterEngine(DEFAULT, _engineFactory.CreateEngine());
        }

        /// <summary>
        /// 创建上下文
        /// </summary>
        /// <returns>上下文</returns>
        public IScriptContext CreateContext()
        {
            return new ScriptContext();
        }

        /// <summary>
        /// 将函数加入引擎
        /// </summary>
        /// <param name="name">函数名</param>
        /// <param name="function">脚本函数包</param>
        internal void SetFunction(string name, ScriptFunction function)
        {
            // Overwrites an existing name without checking, unlike the public SetFunction
            // overloads, which throw on a duplicate name.
            _functions[name] = function;
        }

        #endregion

        #region Static Constructor

        /// <summary>
        /// Runs once, before the type is first used, so the logger, the shared manager and the
        /// engine factory all exist before any member runs.
        /// </summary>
        static ScriptEngineManager()
        {
            logger = VALRELIOLogManager.GetLogger<ScriptEngineManager>();

            Initialize();
        }

        internal static void Initialize()
        {
            // Each call replaces the shared manager, while the factory is built only while it is
            // still null, so later calls keep the factory that was constructed with the first
            // manager.
            _manager = new ScriptEngineManager();
            if (_engineFactory == null)
            {
                _engineFactory = new Engine.JintEngineFactory(_manager);
            }

            _manager._engines.Clear();
            // The new shared manager starts with only the default engine and no globals.
            _manager.RegisterEngine(DEFAULT, _engineFactory.CreateEngine());
        }

        #endregion

        #region PUBLIC方法

        //以下方法公共使用

        /// <summary>
        /// 获取全局参数的值，这个值会作用到引擎的所有实例，但是如果引擎中某个实例此参数的值做了特殊设置，则在实例中以实例设置的值为准
        /// </summary>
        /// <param name="name">参数的名称</param>
        /// <returns>参数的值</returns>
        public object GetParameter(string name)
        {
            // The Dictionary indexer throws KeyNotFoundException for an unknown name, unlike
            // ScriptContext.GetParameter, which returns null.
            return _parameters[name];
        }

        /// <summary>
        /// 设置全局参数的名称和值，这个值会作用到引擎的所有实例，但是如果引擎中某个实例此参数的值做了特殊设置，则在实例中以实例设置的值为准
        /// </summary>
        /// <param name="name">全局参数的名称</param>
        /// <param name="value">全局参数的值</param>
        public void SetParameter(string name, object value)
        {
            // Stored in the manager's table only; InitGlobalScope is what copies it into an
            // engine.
            _parameters[name] = value;
        }

        /// <summary>
        /// 获取全局函数包装
        /// </summary>
        /// <param name="name">全局函数名</param>
        /// <returns>全局函数包装</returns>
        public object GetFunction(string name)
        {
            // Throws KeyNotFoundException for an unknown name.
            return _functions[name];
        }

        /// <summary>
        /// 设置全局函数
        /// </summary>
        /// <param name="name">全局函数名称</param>
        /// <param name="function">函数代码</param>
        /// <param name="parameters">函数参数列表</param>
        public void SetFunction(string name, string function, IList<string> parameters)
        {
            // The check is made against the factory, so when the factory lacks JS support
            // registration fails before the name is looked at.
            if (!_engineFactory.IsSupportJsFunction)
            {
                logger.WriteTraceLog(LogLevel.Error, "不支持注册JS函数");
                throw new VALRELIOScriptException(ScriptErrorCode.NO_SUPPORT_REGISTER_JS_FUNCTION);
            }

            // Duplicate global names throw; replacing an existing global function is done only
            // through the internal SetFunction.
            if (_functions.ContainsKey(name))
            {
                throw new ArgumentException(String.Format("名称为[{0}]脚本函数已存在", name), "name");
            }
            _functions[name] = new ScriptFunction(function, parameters);
        }

        /// <summary>
        /// 设置全局函数
        /// </summary>
        /// <param name="name">全局函数名称</param>
        /// <param name="function">函数代表的委托</param>
        public void SetFunction(string name, Delegate function)
        {
            if (_functions.ContainsKey(name))
            {
                throw new ArgumentException(String.Format("名称为[{0}]脚本函数已存在", name), "name");
            }
            // Add would also throw on a duplicate; the check before it gives an error whose
            // message names the function.
            _functions.Add(name, new ScriptFunction(function));
        }


        /// <summary>
        /// 获取生成脚本执行引擎的引擎工厂
        /// </summary>
        public IScriptEngineFactory EngineFactory
        {
            get { return _engineFactory; }
        }

        /// <summary>
        /// 获取默认的脚本执行引擎
        /// </summary>
        /// <returns>默认的脚本执行引擎</returns>
        public IScriptEngine GetDefaultEngine()
        {
            // The Hashtable indexer gives null for a missing key, so this returns null after the
            // default engine is removed with RemoveEngine.
            return (IScriptEngine)_engines[DEFAULT];
        }

        /// <summary>
        /// 删除命名引擎
        /// </summary>
        /// <param name="engineName">脚本执行引擎命名</param>
        public void RemoveEngine(string engineName)
        {
            // Removing "default" leaves GetDefaultEngine returning null until Clear or Initialize
            // registers a default engine again.
            _engines.Remove(engineName);
        }

        /// <summary>
        /// 判断是否包含指定的引擎
        /// </summary>
        /// <param name="engineName">脚本执行引擎命名</param>
        /// <returns>指示是否包含指定名称的引擎值，<value>true</value> 表示包含，否则表示不包含</returns>
        public bool ContainsEngine(string engineName)
        {
            return _engines.ContainsKey(engineName);
        }

        /// <summary>
        /// 获取命名脚本执行引擎
        /// </summary>
        /// <param name="engineName">脚本执行引擎命名，如果发现没有存在的命名引擎，则允许引擎按照<paramref name="allowCreate"/>的值指定的次序创建新的引擎或返回默认的脚本执行引擎</param>
        /// <param name="allowCreate">指示当命名引擎不存在时是否允许创建命名引擎，<value>true</value>为允许，否则为禁止</param>
        /// <returns>脚本执行引擎</returns>
        public IScriptEngine GetScriptEngine(string engineName, bool allowCreate = true)
        {
            // A null name always resolves to the default engine, with or without allowCreate.
            if (engineName == null)
            {
                return GetDefaultEngine();
            }
            if (!_engines.ContainsKey(engineName))
            {
                // With creation disallowed, an unknown name falls back to the default engine
                // rather than returning null.
                if (!allowCreate)
                {
                    return GetDefaultEngine();
                }
                // The name is checked again under the lock, so when two threads miss the same name
                // at once only one engine is created and the second Add does not throw for a
                // duplicate key.
                lock (_engines.SyncRoot)
                {
                    if (!_engines.ContainsKey(engineName))
                    {
                        IScriptEngine newEngine = _engineFactory.CreateEngine();
                        RegisterEngine(engineName, newEngine);
                        return newEngine;
                    }
                }
            }
            // Reached when the name was found at once, or when another thread added it between the
            // two checks.
            return (IScriptEngine)_engines[engineName];
        }

        #endregion

        #region PRIVATE方法

        //以下方法允许内部调用

        private void RegisterEngine(string engineName, IScriptEngine engine)
        {
            // Hashtable.Add throws ArgumentException if the name is already registered.
            _engines.Add(engineName, engine);
        }

        /// <summary>
        /// Copies every global parameter and function into the engine, with functions passed
        /// overriden true so that names the engine already holds are replaced; the cast requires
        /// the engine to derive from ScriptEngine.
        /// </summary>
        internal void InitGlobalScope(IScriptEngine engine)
        {
            foreach (var entry in _parameters)
            {
                engine.SetParameter(entry.Key, entry.Value);
            }
            foreach (var entry in _functions)
            {
                ((ScriptEngine)engine).SetFunction(entry.Key, entry.Value, true);
            }
        }

        #endregion

        /// <summary>
        /// 获取或设置对象扩展解析器
        /// </summary>
        public IObjectExtendedResolver Resolver
        {
            get { return _resolver; }
            set { _resolver = value; }
        }

        /// <summary>
        /// Consulted by ScriptContext.SetParameter and ScriptEngine.SetParameter on every value;
        /// null stores values as given.
        /// </summary>
        internal Func<object, object> ParameterPrepareMethod
        {
            get { return _parameterPrepareMethod; }
            set { _parameterPrepareMethod = value; }
        }

        #region 初始化脚本引擎管理器

        /// <summary>
        /// 初始化脚本引擎。
        /// 在从配置文件读取脚本引擎的配置文件时，存储在配置文件中的{engine}节中的内容加载到脚本引擎的全局变量、
        /// 脚本引擎的命名空间、脚本引擎函数等，然后读取{engines}中的内容加载到脚本引擎的命名引擎。
        /// </summary>
        public static void InitScriptConfig()
        {
            VALRELIOConfiguration configuration = VALRELIOConfiguration.Instance;
            if (configuration == null)
            {
                logger.WriteTraceLog(LogLevel.Error, "传入配置对象参数为Null");
                // A missing configuration instance aborts before anything in the manager is
                // touched.
                throw new VALRELIOConfigurationException(ConfigurationErrorCode.CONFIG_IS_NULL);
            }

            // Always the shared manager, even in thread-local mode, because this reads the field
            // and not the Manager property.
            ScriptEngineManager manager = _manager;

            // When the script section is absent the method returns before Clear, so the existing
            // engines and globals stay as they are.
            if (configuration.IsExistSection(SectionUtil.SCRIPT_SECTION) == false)
            {
                logger.WriteTraceLog(LogLevel.Info, m => m("配置文件中未找到系统配置组:{0}。不进行任何配置操作。", SectionUtil.SCRIPT_SECTION));
                return;
            }
            // Clear runs before the section is read, so all earlier registrations, including named
            // engines, are dropped.
            manager.Clear();

            ScriptConfigSection section = configuration.GetSection<ScriptConfigSection>();

            // The finally block below ends this trace even if a registration step throws.
            var t = logger.BeginWriteTraceLog(LogLevel.Debug, "开始注册脚本引擎函数");
            try
            {

                //注册全局环境参数
                InitVariables(
                    (name, value) => manager.SetParameter(name, value),
                    section.Variables);
                //注册CLR函数
                InitClrFunctions(
                    (name, d) => manager.SetFunction(name, d),
                    section.ClrFunctions);
                //注册全局脚本函数
                InitScriptFunctions(
                    (name, funcString, parameters) => manager.SetFunction(name, funcString, parameters),
                    section.ScriptFunctions);

                // Assembly functions are registered after the configured ones.
                foreach (ScriptAssembly assembly in section.ScriptAssemblies)
                {
                    LoadScriptFunctionFromAssembly(assembly);
                }

                // The default engine was made by Clear and others by the assembly scan, before every
                // global existed; each gets them now, before its engine entry adds its own values.
                foreach (IScriptEngine registered in manager._engines.Values)
                {
                    manager.InitGlobalScope(registered);
                }

                // GetScriptEngine creates a missing named engine, and an entry with a null name
                // configures the default engine. Entry values are set after the globals, so where
                // the engine already holds a global of the same name, the entry's parameter or
                // function replaces it.
                foreach (AppScriptEngine engineElement in section.Engines)
                {
                    IScriptEngine engine = manager.GetScriptEngine(engineElement.Name, true);

                    //注册环境参数
                    InitVariables(
                        (name, value) => engine.SetParameter(name, value),
                        engineElement.Variables);
                    //注册CLR函数
                    InitClrFunctions(
                        (name, d) => engine.SetFunction(name, d),
                        engineElement.ClrFunctions);
                    //注册脚本函数
                    InitScriptFunctions(
                        (name, funcString, parameters) => engine.SetFunction(name, funcString, parameters),
                        engineElement.ScriptFunctions);
                }
            }
            finally
            {
                logger.EndWriteTraceLog(t, LogLevel.Debug, "结束注册脚本引擎函数");
            }
        }

        private static void LoadScriptFunctionFromAssembly(ScriptAssembly scriptAssembly)
        {
            System.Reflection.AssemblyName assemblyName = null;
            // A non-empty Path takes precedence over AssemblyName; a relative path is combined
            // with the application base directory.
            string path = scriptAssembly.Path;
            if (!string.IsNullOrEmpty(path))
            {
                if (!System.IO.Path.IsPathRooted(path))
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                }
                // GetAssemblyName reads the identity from the file and throws if the file is
                // missing or is not an assembly.
                assemblyName = AssemblyName.GetAssemblyName(path);
            }
            else
            {
                // The display name is only parsed here; it is not checked against any loaded or
                // existing assembly.
                assemblyName = new System.Reflection.AssemblyName(scriptAssembly.AssemblyName);
            }

            RuntimeResolver.ResolveRuntimeTypes(
                assemblyName,
                new RuntimeResolver.IfDefinedAttributeThenDoAction<ScriptFunctionsAttribute>(
                (t, functionAttribute) =>
                {
                    // The engine names from the class attribute are passed with every marked
                    // method found in that class.
                    string[] engineNames = functionAttribute.ScriptEngineNames;
                    // Only static methods, both public and non-public, are scanned, so instance
                    // methods carrying ScriptAttribute are never registered.
                    MethodInfo[] methods = t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    Array.ForEach(methods,
                        mi =>
                        {
                            ScriptAttribute scriptFunction =
                                   (ScriptAttribute)Attribute.GetCustomAttribute(mi, typeof(ScriptAttribute));
                            // Methods without ScriptAttribute are ignored.
                            if (scriptFunction != null)
                            {
                                //将函数注册至引擎
                                ScriptFunctionUtils.RegisterScriptFunction(mi, scriptFunction, engineNames);
                                //调用自定义脚本函数注册委托
                                if (ScriptFunctionUtils.RegisterScriptFunctionDelegate != null)
                                {
                                    // The optional extra hook is called for each marked method
                                    // after the built-in registration.
                                    ScriptFunctionUtils.RegisterScriptFunctionDelegate(mi, scriptFunction);
                                }
                            }
                        });

                }));
        }

        #region 初始化脚本引擎管理器的静态帮助方法

        private static void InitScriptFunctions(
            Action<string, string, IList<string>> callback,
            KeyScriptScriptFunctionCollection functions)
        {
            foreach (AppScriptFunction function in functions)
            {
                // An entry with a blank name is logged and skipped, and the remaining entries are
                // still processed.
                if (string.IsNullOrWhiteSpace(function.Name))
                {
                    logger.WriteTraceLog(LogLevel.Info, "注册为脚本函数的函数名称不能为null或仅包含空白字符的字符串");
                    continue;
                }
                // FunctionBody and Arguments are passed to the callback as they are, with no check
                // of their content.
                callback(function.Name, function.FunctionBody, function.Arguments);
            }
        }

        private static void InitClrFunctions(
            Action<string, Delegate> callback,
            KeyScriptClrFunctionCollection functions)
        {
            Delegate d;
            foreach (AppClrFunction function in functions)
            {
                // GetFunctionDelegate returns null and logs the cause for a blank name, an unknown
                // type or method, or a failed instance or delegate creation; those entries are
                // skipped here.
                d = ScriptEngine.GetFunctionDelegate(function.Name, function.DeclaringType, function.MethodName, function.IsStatic);
                if (d != null)
                {
                    callback(function.Name, d);
                }
            }
        }

        private static void InitVariables(Action<string, object> callback, KeyScriptVariableCollection variables)
        {
            foreach (AppVariable variable in variables)
            {
                if (string.IsNullOrWhiteSpace(variable.Name))
                {
                    logger.WriteTraceLog(LogLevel.Info, "注册为脚本变量的变量名称不能为null或仅包含空白字符的字符串");
                    continue;
                }
                // Type.GetType resolves a name that is not assembly-qualified only in the calling
                // assembly and mscorlib, so other types need an assembly-qualified name.
                Type t = Type.GetType(variable.TypeName);
                if (t == null)
                {
                    logger.WriteTraceLog(LogLevel.Info, String.Format("未找到脚本参数指定的类：{0}", variable.TypeName));
                    continue;
                }
                object o = null;
                try
                {
                    // Convert.ChangeType needs the string to convert to the target type; for
                    // example "42" with System.Int32 gives the int 42, while "abc" throws, and the
                    // variable is then logged and skipped.
                    o = Convert.ChangeType(variable.Value, t);
                }
                catch (Exception)
                {
                    logger.WriteTraceLog(LogLevel.Info, String.Format("脚本变量设置的值\"{0}\"不能转换为【{1}】类型", variable.Value, variable.TypeName));
                    continue;
                }

                // Only variables whose values converted successfully reach the callback.
                callback(variable.Name, o);
            }
        }

        #endregion

        #endregion
    }
}
