/*
 * Wraps a registered script function in one of two forms: JavaScript source with parameter names,
 * or a CLR delegate, and each constructor fills one form and leaves the other null. The Jint
 * engine checks JsFunction first: when it is null it registers the delegate, otherwise it compiles
 * the source and uses Parameters as the argument names.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本函数实现的抽象。
    /// 脚本函数可以用不同的语言实现，目前有：JavaScript、Lua、XPath、CLR方法这几种类型的脚本函数
    /// </summary>
    /// <remarks>
    /// 对于XPath、JavaScript等脚本函数，使用JS或Lua实现，当引擎发现此函数时，将函数再注册的引擎里作为子函数予以执行。C#中支持多态和方法重载，
    /// 函数名称作为注册引擎时的KEY值，因此需要重载的函数注册时要通过参数和参数名称加以区分。
    /// 
    /// XPath表达式支持函数的最大的不同在于不能支持函数重载和函数名的多态，比如，在声明表达式中，函数声明为@abc(a,b)和@abc(a,b,c)是不能照样实现，
    /// 表达式引擎中认为@abc和@abc是相同的，也就是说不能在XPath表达式引擎下依靠函数的参数加以区分。如果必须实现相同的函数名称，则可能需要通过节点
    /// 类或函数包装类的方式加以区分，这样的话表达式也需要设计为八轴表达式才能加以区分，比如表达式"?/A/B/@Color(“#FFFFFF”)"表示计算节点/A/B/上
    /// @color属性的值，其中A即为节点类名，而此处函数名称为Color，如果想区分函数us，需要重写表达式为"?/A/B/@abc/@Color(“#FFFFFF”)"或"?/A/B/@abc(1)/@Color(“#FFFFFF”)"，
    /// 其中@abc是节点的轴名称
    /// </remarks>
    public class ScriptFunction
    {
        private string _jsFunction;
        /// <summary>
        /// Set only by the JavaScript constructor; it stays null for a CLR function.
        /// </summary>
        private IList<string> _parameters;
        private Delegate _clrFunction;

        /// <summary>
        /// 表示用JavaScript实现的函数，如果实现为CLR方法则此属性返回null
        /// </summary>
        public string JsFunction
        {
            get { return _jsFunction; }
        }

        /// <summary>
        /// 函数声明中的形参
        /// </summary>
        public IList<string> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// 表示用CLR方法实现的函数，如果用JavaScript/Lua实现则此属性返回null
        /// </summary>
        public Delegate ClrFunction
        {
            get { return _clrFunction; }
        }

        /// <summary>
        /// 从JavaScript/Lua中实现的函数代码和形参创建ScriptFunction包装
        /// </summary>
        /// <param name="jsFunction">以JavaScript/Lua实现的函数体</param>
        /// <param name="parameters">此函数中参数列表</param>
        /// <remarks>
        /// 函数的包装
        /// </remarks>
        public ScriptFunction(string jsFunction, IList<string> parameters)
        {
            _jsFunction = jsFunction;
            // The list reference is stored as given, and the Jint engine copies it into a new list
            // when it registers the function.
            _parameters = parameters;
        }

        /// <summary>
        /// 从CLR方法中创建ScriptFunction的包装
        /// </summary>
        /// <param name="clrFunction">CLR实现的函数</param>
        public ScriptFunction(Delegate clrFunction)
        {
            // A null delegate leaves both forms null, and the Jint engine still treats the wrapper
            // as the CLR case.
            _clrFunction = clrFunction;
        }
    }
}
