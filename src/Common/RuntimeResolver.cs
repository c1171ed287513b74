/*
 * Resolves CLR types at run time, either from assembly-qualified strings or by scanning an
 * assembly's types with composable predicates. String lookups go through Type.GetType; a failure
 * is logged and then either becomes a TypeLoadException or turns into null or a caller-supplied
 * default. Assembly-based lookups load the assembly through TryGetAssembly, which tries
 * Assembly.Load first and then probes each directory registered with AppendAssemblyFilePath.
 * Predicates are chained with extension methods, each wrapping the previous link, and action
 * visitors run once for each type. A per-thread hashtable provides thread-local storage, and its
 * presence switches on thread-local mode.
 */
using System;
using VALRELIO.Runtime.Common.Logging;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 解析运行期类型时的辅助类
    /// </summary>
    public static class RuntimeResolver
    {
        /// <summary>
        /// Each thread sees its own value, starting at null, so a table set on one thread is
        /// invisible to the others.
        /// </summary>
        [ThreadStatic]
        private static Hashtable _threadLocalStorage = null;

        /// <summary>
        /// 线程相关的存储
        /// </summary>
        public static Hashtable ThreadLocalStorage 
        {
            get { return RuntimeResolver._threadLocalStorage; }
            // Only code in this assembly can assign it. Assigning null turns ThreadLocalMode off
            // for the calling thread only.
            internal set { RuntimeResolver._threadLocalStorage = value; }
        }

        /// <summary>
        /// 用于检查当前是否为线程相关模式
        /// </summary>
        public static bool ThreadLocalMode
        {
            // This is true only after ThreadLocalStorage has been set to a non-null table on the
            // current thread.
            get { return RuntimeResolver._threadLocalStorage != null; }
        }

        /// <summary>
        /// 获取限定的类型名
        /// </summary>
        public static string CreateQualifiedName(Type type)
        {
            // The result has the form "FullName, SimpleName", with no version, culture or key
            // token. For example, type A.B.DemoType in assembly demo gives "A.B.DemoType, demo",
            // which the string overloads below accept.
            return Assembly.CreateQualifiedName(type.Assembly.GetName().Name, type.FullName);
        }

        /// <summary>
        /// 解析运行期类型,主要用于加载解析XML配置文件时，解析获取.NET运行期类型
        /// </summary>
        /// <param name="qualifiedTypeName">限定的类型名称:"类型名, 程序集名"。例如："A.B.DemoType,demo.dll"</param>
        /// <param name="defaultType">默认Type，当获取不到Type时返回这个默认值</param>
        /// <returns>运行期所解析出的类型</returns>
        public static Type ResolveRuntimeType(string qualifiedTypeName, Type defaultType)
        {
            // A null or empty name resolves to nothing, so defaultType is returned for it too.
            if (string.IsNullOrEmpty(qualifiedTypeName))
            {
                return defaultType;
            }

            // Passing false makes exceptions log at Warn and return null. A type that is simply
            // not found also yields null, so defaultType covers both a missing type and a load
            // error.
            return ResolveRuntimeType(qualifiedTypeName, false) ?? defaultType;
        }

        /// <summary>
        /// 解析运行期类型,主要用于通过描述串设置对象类型
        /// </summary>
        /// <param name="assemblyName">程序集名</param>
        /// <param name="fullName">类型全名</param>
        /// <param name="defaultType">默认类型，当获取失败后返回该类型</param>
        /// <returns>运行期解析到的Type类型</returns>
        public static Type ResolveRuntimeType(string assemblyName, string fullName, Type defaultType)
        {
            // Any null from the joined-name lookup, whether the type is not found or an error was
            // caught, becomes defaultType.
            return ResolveRuntimeType(assemblyName, fullName, false) ?? defaultType;
        }

        /// <summary>
        /// 解析运行期类型,主要用于通过描述串设置对象类型
        /// </summary>
        /// <param name="assemblyName">程序集名</param>
        /// <param name="fullName">类型全名</param>
        /// <param name="throwOnErr">解析出错时是否抛出异常</param>
        /// <returns></returns>
        public static Type ResolveRuntimeType(string assemblyName, string fullName, bool throwOnError)
        {
            // For example, assemblyName "demo" and fullName "A.B.DemoType" become "A.B.DemoType,
            // demo". If both are null or empty, the joined text is ", ", which is not empty, so
            // the empty-name check in the overload below does not catch it.
            return ResolveRuntimeType(fullName + ", " + assemblyName, throwOnError);
        }

        /// <summary>
        /// 解析运行期类型,主要用于加载解析XML配置文件时，解析获取.NET运行期类型
        /// </summary>
        /// <param name="qualifiedTypeName">限定的类型名称:"类型名, 程序集名"。例如："A.B.DemoType,DemoName"</param>
        /// <param name="throwOnErr">解析出错时是否抛出异常</param>
        /// <returns>运行期所解析出的类型</returns>
        public static Type ResolveRuntimeType(string qualifiedTypeName, bool throwOnError)
        {
            // A null or empty name returns null even when throwOnError is true, and nothing is
            // logged.
            if (string.IsNullOrEmpty(qualifiedTypeName))
            {
                return null;
            }

            try
            {
                // With throwOnError false, Type.GetType returns null for a type it cannot find,
                // and that null goes back without a log entry. Only thrown exceptions reach the
                // catch below.
                return Type.GetType(qualifiedTypeName, throwOnError);
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    // When throwOnError is true, the failure is logged at Error and
                    // ThrowTypeLoadError always throws. The return below is therefore reached only
                    // on the Warn branch.
                    logger.WriteTraceLog(LogLevel.Error, "未找到类型名称为：" + qualifiedTypeName + "的运行期类型");
                    ThrowTypeLoadError(ex);
                }
                else
                {
                    logger.WriteTraceLog(LogLevel.Warn, "未找到类型名称为：" + qualifiedTypeName + "的运行期类型");
                }

                return null;
            }
        }

        /// <summary>
        /// 抛出运行期类型加载出错的场景下
        /// </summary>
        /// <param name="ex">异常</param>
        public static void ThrowTypeLoadError(Exception ex)
        {
            // An exception that is already a TypeLoadException or a subtype is thrown as is. Any
            // other exception is wrapped, with its message appended and the original kept as
            // InnerException, so callers only ever catch TypeLoadException.
            if (ex is TypeLoadException)
            {
                throw ex;
            }

            throw new TypeLoadException("运行时类型，查找出错:" + ex.Message, ex);
        }

        /// <summary>
        /// 抛出运行期类型加载出错的场景下
        /// </summary>
        /// <param name="message">消息内容</param>
        public static void ThrowTypeLoadError(string message)
        {
            // This overload has no inner exception; only the message text is carried.
            throw new TypeLoadException("运行时类型，查找出错:" + message);
        }

        /// <summary>
        /// 是否是全名字的类型，包含了程序集名
        /// </summary>
        public static bool IsQualifiedTypeName(string typeName)
        {
            // The name is not parsed. Any comma after index 0 counts, so "A.B.T, demo" gives true,
            // "A.B.T" gives false, and a leading comma gives false. A null typeName throws
            // NullReferenceException.
            return typeName.IndexOf(',') > 0;
        }

        /// <summary>
        /// None of this class's static initializers depend on one another, so their textual order
        /// does not matter.
        /// </summary>
        private static IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(RuntimeResolver));

        /// <summary>
        /// 根据断言解析并返回容合断言的第一个类型
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <param name="predicate">解析断言条件</param>
        /// <returns>容合断言的第一个类型，如果没有容合断言的类型，则返回null</returns>
        public static Type ResolveRuntimeType(Assembly assembly, ITypePredicate predicate)
        {
            Type resultType = null;
            // The scan stops at the first match, so when several types match, the winner depends
            // on the order Assembly.GetTypes returns. A ReflectionTypeLoadException from GetTypes
            // is not caught here.
            foreach (Type currentType in assembly.GetTypes())
            {
                if (predicate.Predicate(currentType))
                {
                    resultType = currentType;
                    break;
                }
            }

            return resultType;
        }

        /// <summary>
        /// 根据断言解析并返回容合断言的所有类型
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <param name="predicate">解析断言条件</param>
        /// <returns>所有容合断言的类型数组，如果没有容合条件的类型，则返回空数组</returns>
        public static Type[] ResolveRuntimeTypes(Assembly assembly, ITypePredicate predicate)
        {
            // Every match is kept in GetTypes order. When nothing matches, a new empty array is
            // returned, never null.
            List<Type> resultList = new List<Type>();
            foreach (Type currentType in assembly.GetTypes())
            {
                if (predicate.Predicate(currentType))
                {
                    resultList.Add(currentType);
                }
            }

            return resultList.ToArray();
        }

        /// <summary>
        /// 根据断言解析，并对每个现有的类型进行操作
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <param name="action">断言动作对象</param>
        public static void ResolveRuntimeTypes(Assembly assembly, ITypePredicateAction action)
        {
            // No filtering is done here, so each type is passed to the action.
            // IfDefinedAttributeThenDoAction, for example, does its own attribute check.
            foreach (Type currentType in assembly.GetTypes())
            {
                action.Predicate(currentType);
            }
        }

        /// <summary>
        /// 往AssemblyFilePath中添加新的搜索path
        /// </summary>
        /// <param name="assPath"></param>
        public static void AppendAssemblyFilePath(string assPath)
        {
            // Entries differing only in case count as duplicates; the path is stored as given, since
            // file names are case-sensitive on some file systems.
            if(!_AssemblyFilePath.Exists(p => string.Equals(p, assPath, StringComparison.OrdinalIgnoreCase)))
            {
                _AssemblyFilePath.Add(assPath);
            }
        }

        /// <summary>
        /// This holds the probe directories used by TryGetAssembly, kept in insertion order. Being
        /// static, the list is shared by all threads in the process.
        /// </summary>
        private static List<String> _AssemblyFilePath = new List<string>();

        /// <summary>
        /// 尝试获取程序集
        /// </summary>
        /// <param name="asmName"></param>
        internal static Assembly TryGetAssembly(AssemblyName asmName)
        {
            try
            {
                // The runtime's normal probing is tried first. A failure is only logged, so the
                // directory probing below still runs.
                return Assembly.Load(asmName);
            }
            catch (Exception ex)
            {
                logger.WriteTraceLog(LogLevel.Error, m => m("未能加载指定的程序集：{0}。错误原因是：{1}", asmName, ex.Message));
            }

            if (_AssemblyFilePath.Count > 0)
            {
                string temp;
                foreach (string path in _AssemblyFilePath)
                {
                    // Only the simple name plus ".dll" is tried, and version, culture and key
                    // token are ignored. For example, asmName demo with path plugins gives
                    // Path.Combine("plugins", "demo.dll").
                    temp = Path.Combine(path, asmName.Name + ".dll");
                    if(File.Exists(temp))
                    {
                        try
                        {
                            // The first file that loads wins. A file that exists but fails to load
                            // is logged, and the next directory is tried.
                            return Assembly.LoadFrom(temp);
                        }
                        catch (Exception ex)
                        {
                            logger.WriteTraceLog(LogLevel.Error, m => m("未能加载指定的程序集：{0}。错误原因是：{1}", asmName, ex.Message));
                        }
                    } 
                }
            }

            // Null means every attempt failed. The callers turn it into null, an empty array or no
            // action.
            return null;
        }

        /// <summary>
        /// 根据断言从指定的程序集解析，并返回容合断言的第一个类型
        /// </summary>
        /// <param name="assemblyName">程序集名字</param>
        /// <param name="predicate">解析断言条件</param>
        /// <returns>容合断言的第一个类型，如果没有容合断言的类型，则返回null</returns>
        public static Type ResolveRuntimeType(string assemblyName, ITypePredicate predicate)
        {
            // The AssemblyName constructor parses the display name and throws for a null or
            // malformed one before any load is attempted.
            AssemblyName asmName = new AssemblyName(assemblyName);
            return ResolveRuntimeType(asmName, predicate);
        }

        /// <summary>
        /// 根据断言从指定的程序集解析，并返回所有容合断言的类型集合
        /// </summary>
        /// <param name="assemblyName">程序集名字</param>
        /// <param name="predicate">解析断言条件</param>
        /// <returns>所有容合断言的类型数组，如果没有容合条件的类型，则返回空数组</returns>
        public static Type[] ResolveRuntimeTypes(string assemblyName, ITypePredicate predicate)
        {
            AssemblyName asmName = new AssemblyName(assemblyName);
            return ResolveRuntimeTypes(asmName, predicate);
        }

        /// <summary>
        /// 根据断言从指定的程序集解析，并对现有的每个类型进行操作
        /// </summary>
        /// <param name="assemblyName">程序集名字</param>
        /// <param name="predicate">断言动作对象</param>
        public static void ResolveRuntimeTypes(string assemblyName, ITypePredicateAction action)
        {
            AssemblyName asmName = new AssemblyName(assemblyName);
            ResolveRuntimeTypes(asmName, action);
        }

        /// <summary>
        /// 根据断言从指定的程序集解析，并返回容合断言的第一个类型
        /// </summary>
        /// <param name="assemblyName">程序集名字</param>
        /// <param name="predicate">解析断言条件</param>
        /// <returns>容合断言的第一个类型，如果没有容合断言的类型，则返回null</returns>
        public static Type ResolveRuntimeType(AssemblyName asmName, ITypePredicate predicate)
        {
            Assembly ass = TryGetAssembly(asmName);
            if (ass == null)
            {
                return null;
            }

            return ResolveRuntimeType(ass, predicate);
        }

        /// <summary>
        /// 根据断言从指定的程序集解析，并返回所有容合断言的类型集合
        /// </summary>
        /// <param name="assemblyName">程序集名字</param>
        /// <param name="predicate">解析断言条件</param>
        /// <returns>所有容合断言的类型数组，如果没有容合条件的类型，则返回空数组</returns>
        public static Type[] ResolveRuntimeTypes(AssemblyName asmName, ITypePredicate predicate)
        {
            Assembly ass = TryGetAssembly(asmName);
            if (ass == null)
            {
                // A shared empty array is returned rather than null, so callers can enumerate the
                // result without a null check.
                return EmptyArray;
            }

            return ResolveRuntimeTypes(ass, predicate);
        }

        /// <summary>
        /// The array has zero length, so sharing one instance across callers cannot leak elements
        /// between them.
        /// </summary>
        private static readonly Type[] EmptyArray = new Type[] { };

        /// <summary>
        /// 根据断言从指定的程序集解析，并对现有的每个类型进行操作
        /// </summary>
        /// <param name="assemblyName">程序集名字</param>
        /// <param name="predicate">断言动作对象</param>
        public static void ResolveRuntimeTypes(AssemblyName asmName, ITypePredicateAction action)
        {
            Assembly ass = TryGetAssembly(asmName);
            if (ass == null)
            {
                return;
            }

            ResolveRuntimeTypes(ass, action);
        }

        #region TypePredicate

        /// <summary>
        /// 最简片段断言实现类，始终返回真
        /// </summary>
        public static readonly ITypePredicate Predicate = new AlwaysTrueTypePredicate();

        /// <summary>
        /// This is the root for extension chains. For example,
        /// RuntimeResolver.Predicate.IsSubClassOf(t).CanCreateInstance() passes concrete types
        /// derived from t, because this root accepts everything.
        /// </summary>
        private class AlwaysTrueTypePredicate : ITypePredicate
        {
            public bool Predicate(Type type)
            {
                return true;
            }
        }

        /// <summary>
        /// 抽象片段断言类，简化断言并组合的实现
        /// </summary>
        public abstract class AbstractTypePredicate : ITypePredicate
        {
            /// <summary>
            /// This is the earlier link in the chain; it is null for the first link.
            /// </summary>
            private ITypePredicate _innerPredicate;
            /// <summary>
            /// 构造方法
            /// </summary>
            /// <param name="predicate">断言对象，可以空，如果不为空，则执行完该实例并符合条件的情况之下，执行下一步</param>
            public AbstractTypePredicate(ITypePredicate predicate)
            {
                this._innerPredicate = predicate;
            }

            /// <summary>
            /// This is implemented explicitly, so it can only be reached through an ITypePredicate
            /// reference, which is what the extension methods return.
            /// </summary>
            bool ITypePredicate.Predicate(Type type)
            {
                bool currentResult = true;
                if (_innerPredicate != null)
                {
                    currentResult = _innerPredicate.Predicate(type);
                }

                // The inner link runs first, and && short-circuits, so InternalPredicate sees only
                // types the earlier links accepted. A null inner link counts as accepted.
                return currentResult && InternalPredicate(type);
            }

            protected abstract bool InternalPredicate(Type type);
        }

        // subclass pred
        public class IsSubClassOfPredicate : AbstractTypePredicate
        {
            private Type _baseType;

            /// <summary>
            /// The internal constructors with an inner predicate are used by the extension methods.
            /// The public constructor starts a new chain.
            /// </summary>
            internal IsSubClassOfPredicate(ITypePredicate innerPredicate, Type type)
                : base(innerPredicate)
            {
                this._baseType = type;
            }

            public IsSubClassOfPredicate(Type type)
                : base(null)
            {
                this._baseType = type;
            }

            protected override bool InternalPredicate(Type type)
            {
                // IsSubclassOf is strict and follows class inheritance only. The base type itself
                // and interfaces the type implements both give false, and IsAssignableToPredicate
                // covers those cases.
                return type.IsSubclassOf(_baseType);
            }
        }

        // isassignbleto
        public class IsAssignableToPredicate : AbstractTypePredicate
        {
            private Type _baseType;

            internal IsAssignableToPredicate(ITypePredicate innerPredicate, Type type)
                : base(innerPredicate)
            {
                this._baseType = type;
            }

            public IsAssignableToPredicate(Type type)
                : base(null)
            {
                this._baseType = type;
            }

            protected override bool InternalPredicate(Type type)
            {
                // Note the direction: the test is true when a value of the scanned type fits in a
                // _baseType variable. This includes the type equal to _baseType and any interface
                // it implements.
                return _baseType.IsAssignableFrom(type);
            }
        }

        // CanCreateInst
        public class CanCreateInstancePredicate : AbstractTypePredicate
        {
            internal CanCreateInstancePredicate(ITypePredicate innerPredicate)
                : base(innerPredicate)
            {
            }

            public CanCreateInstancePredicate() : base(null) { }

            protected override bool InternalPredicate(Type type)
            {
                // Static classes are abstract in metadata, so they are rejected. No constructor is
                // checked, so a concrete type without an accessible constructor still passes.
                return !type.IsAbstract && !type.IsInterface;
            }
        }

        /// <summary>
        /// Each extension call wraps the predicate it is called on, and that predicate then runs
        /// before the new test.
        /// </summary>
        public static ITypePredicate IsSubClassOf(this ITypePredicate predicate, Type type)
        {
            return new IsSubClassOfPredicate(predicate, type);
        }

        public static ITypePredicate IsAssignableTo(this ITypePredicate predicate, Type type)
        {
            return new IsAssignableToPredicate(predicate, type);
        }

        public static ITypePredicate CanCreateInstance(this ITypePredicate predicate)
        {
            return new CanCreateInstancePredicate(predicate);
        }

        #endregion

        #region TypePredicateAction

        /// <summary>
        /// 如果定义了某个属性的话，就执行某个动作
        /// </summary>
        /// <typeparam name="TAttribute">属性类型</typeparam>
        public class IfDefinedAttributeThenDoAction<TAttribute> : ITypePredicateAction where TAttribute : Attribute
        {
            private Type _attributeType;
            private Action<Type, TAttribute> _action;

            /// <summary>
            /// 构造方法
            /// </summary>
            /// <param name="action">动作</param>
            public IfDefinedAttributeThenDoAction(Action<Type, TAttribute> action)
            {
                // The attribute type is captured once, so each Predicate call can pass it to
                // Attribute.GetCustomAttribute.
                this._attributeType = typeof(TAttribute);
                this._action = action;
            }

            public void Predicate(Type type)
            {
                // Attribute.GetCustomAttribute also searches inherited attributes. It throws
                // AmbiguousMatchException when more than one TAttribute applies, and that
                // exception escapes the scan.
                TAttribute attribute = Attribute.GetCustomAttribute(type, this._attributeType) as TAttribute;
                if (attribute != null)
                {
                    // Types without TAttribute are skipped silently. Only matches reach the
                    // action, together with the attribute instance found.
                    _action(type, attribute);
                }
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// 类型断言接口
        /// </summary>
        public interface ITypePredicate
        {
            /// <summary>
            /// 断言执行
            /// </summary>
            /// <param name="type">满足条件则返回true</param>
            bool Predicate(Type type);
        }

        /// <summary>
        /// 类型断言并访问的执行动作
        /// </summary>
        public interface ITypePredicateAction
        {
            /// <summary>
            /// 断言执行
            /// </summary>
            /// <param name="type">满足条件则返回true</param>
            void Predicate(Type type);
        }
        #endregion
    }
}
