/*
 * Base class for engine factories. CreateEngine gets a fresh engine from the subclass and passes
 * it to the manager's InitGlobalScope before returning it, so every engine from this method has
 * gone through that step.
 */
using VALRELIO.Runtime.Common.Logging;
namespace VALRELIO.Runtime.Scripts
{
    /// <summary>
    /// 脚本引擎的抽象工厂类
    /// </summary>
    public abstract class ScriptEngineFactory : IScriptEngineFactory
    {
        private ScriptEngineManager _manager;

        protected ScriptEngineFactory(ScriptEngineManager manager)
        {
            _manager = manager;
        }

        public IScriptEngine CreateEngine()
        {
            IScriptEngine engine = InnerCreateEngine();
            _manager.InitGlobalScope(engine);
            return engine;
        }

        protected abstract IScriptEngine InnerCreateEngine();
        
        public abstract bool IsSupportJsFunction { get; }
    }
}
