/*
 * Creates a new JintScriptEngine on each call, which the base class then passes to the manager's
 * global-scope setup. It reports that JavaScript functions are supported.
 */
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Scripts.Engine
{
    /// <summary>
    /// 基于Jint引擎的工厂类
    /// </summary>
    internal class JintEngineFactory : ScriptEngineFactory
    {
        public JintEngineFactory(ScriptEngineManager manager)
            : base(manager)
        {
        }

        protected override IScriptEngine InnerCreateEngine()
        {
            return new JintScriptEngine();
        }

        public override bool IsSupportJsFunction
        {
            get { return true; }
        }
    }
}
