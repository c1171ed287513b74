/*
 * Tests the script engine manager: running plain and compiled scripts against context parameters,
 * and registering script-text and CLR-delegate functions on one engine or globally. It also covers
 * named engines with their own parameters, the $C expression context, an extended resolver that
 * adds members to CLR objects, CLR namespace gating and error wrapping. Classes marked
 * ScriptFunctions supply functions: unnamed ones are expected on the default engine, and named
 * ones only on the engine of that name. Each instance calls AppSetup.Init and InitScriptConfig
 * before taking the shared Manager, so engines and globals persist between tests. Tests that swap
 * the resolver or the context factory set it back to null in finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Scripts.Expression;
using VALRELIO.Runtime.Scripts.Extended;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    /// <summary>Scanned before the global ScriptHelpers, so its engine exists before their functions.</summary>
    [ScriptFunctions("shipping")]
    public static class ShippingHelpers
    {
        /// <summary>
        /// Exposed as parcels on the shipping engine. It rounds up to whole tens: parcels(25) is
        /// Ceiling(2.5) = 3.
        /// </summary>
        [Script("parcels")]
        public static double Parcels(double weight)
        {
            return Math.Ceiling(weight / 10);
        }
    }

    /// <summary>CLR functions named by the script section and by [Script] attributes.</summary>
    [ScriptFunctions]
    public static class ScriptHelpers
    {
        /// <summary>
        /// This method has no [Script] attribute, yet upper('abc') reaches it on the default
        /// engine, under a name given by the script section.
        /// </summary>
        public static string Upper(string value)
        {
            return value.ToUpperInvariant();
        }

        [Script("greet")]
        public static string Greet(string name)
        {
            // Exposed as greet. Its prefix shows up in both the default and shipping engine tests.
            return "hi " + name;
        }
    }

    [ScriptFunctions("pricing")]
    public static class PricingHelpers
    {
        [Script("net")]
        public static double Net(double gross)
        {
            // net(10) gives 10 * 0.9 = 9, but only on the pricing engine. The default engine sees
            // net as undefined.
            return gross * 0.9;
        }
    }

    /// <summary>An instance method on a type that has no parameterless constructor.</summary>
    public class Tally
    {
        private readonly double _start;

        /// <summary>
        /// Its only constructor takes a start value. Registering Next as tally leaves tally
        /// undefined on the engine rather than throwing.
        /// </summary>
        public Tally(double start)
        {
            _start = start;
        }

        public double Next()
        {
            return _start + 1;
        }
    }

    public class Account
    {
        /// <summary>
        /// This is a public field, not a property. Scripts still read it as acc.Owner, alongside
        /// the members the resolver adds.
        /// </summary>
        public string Owner = "ann";
        public decimal Balance { get; set; }
    }

    /// <summary>The caller side of the extended resolver: a virtual property and an extension method.</summary>
    public class AccountResolver : IObjectExtendedResolver
    {
        /// <summary>
        /// Virtual cents property. Get scales Balance by 100 and truncates to int, so 1.5 reads as
        /// 150. Set divides an int by 100m, so 275 stores 2.75.
        /// </summary>
        private class BalanceInCents : IExtendedAccessor
        {
            public string PropertyName { get { return "cents"; } }
            public Type PropertyType { get; set; } = typeof(int);
            public Type DeclaringType { get; set; } = typeof(Account);
            public object Get(object target) { return (int)(((Account)target).Balance * 100); }
            public void Set(object target, object value) { ((Account)target).Balance = (int)value / 100m; }
        }

        /// <summary>
        /// The resolver maps describe to this method. The account becomes the first argument and
        /// the script's arguments follow, so acc.describe('owner: ') gives owner: ann.
        /// </summary>
        public static string Describe(Account account, string prefix)
        {
            return prefix + account.Owner;
        }

        public IList<IExtendedAccessor> ResolveProperty(Type type)
        {
            // Every type but Account gets null, meaning no extra properties.
            return type == typeof(Account) ? new List<IExtendedAccessor> { new BalanceInCents() } : null;
        }

        public IDictionary<string, IList<MethodInfo>> ResolveMethod(Type type)
        {
            // Maps the script name describe to a one-element list holding Describe. Other types
            // get null.
            return type == typeof(Account)
                ? new Dictionary<string, IList<MethodInfo>> { { "describe", new[] { typeof(AccountResolver).GetMethod("Describe") } } }
                : null;
        }
    }

    public class ScriptTests
    {
        /// <summary>
        /// Process-wide manager. Engines created or changed by one test remain visible to later
        /// ones.
        /// </summary>
        private readonly ScriptEngineManager _manager;

        public ScriptTests()
        {
            AppSetup.Init();
            ScriptEngineManager.InitScriptConfig();
            _manager = ScriptEngineManager.Manager;
        }

        /// <summary>
        /// Builds a fresh context from the manager with one named parameter, so the tests do not
        /// share parameter state.
        /// </summary>
        private IScriptContext Context(string name, object value)
        {
            var context = _manager.CreateContext();
            context.SetParameter(name, value);
            return context;
        }

        [Fact]
        public void RunAndCompiledRun_UseContextParameters()
        {
            var engine = _manager.GetDefaultEngine();
            // Numbers come back as double, so 2 + 3 is compared with 5.0.
            Assert.Equal(5.0, engine.Run(Context("a", 2), "a + 3"));
            // One compiled script runs with two contexts. A top-level return gives the result: a =
            // 4 yields big and a = 0 yields small.
            var compiled = engine.Compile("if (a > 1) { return 'big'; } return 'small';");
            Assert.Equal("big", compiled.Run(Context("a", 4)));
            Assert.Equal("small", compiled.Run(Context("a", 0)));
        }

        [Fact]
        public void HasErrors_ReportsTheParserMessage()
        {
            string errors;
            // Invalid source returns true with parser text in errors. Valid source returns false
            // and sets errors to null.
            Assert.True(_manager.GetDefaultEngine().HasErrors("var = ;", out errors));
            Assert.False(string.IsNullOrEmpty(errors));
            Assert.False(_manager.GetDefaultEngine().HasErrors("var a = 1;", out errors));
            Assert.Null(errors);
        }

        [Fact]
        public void JsAndClrFunctions_OnOneEngineAndAsGlobals()
        {
            var engine = _manager.GetScriptEngine("functions");
            engine.SetFunction("add", "return a + b;", new List<string> { "a", "b" });
            engine.SetFunction("neg", new Func<double, double>(v => -v));
            // Script-text and delegate functions set on the same engine compose: add(2, 3) is 5,
            // and neg makes it -5.
            Assert.Equal(-5.0, engine.Run(null, "neg(add(2, 3))"));
            engine.SetFunction("tally", typeof(Tally).AssemblyQualifiedName, "Next", false);
            Assert.Equal("undefined", engine.Run(null, "typeof tally"));

            // Functions set on the manager are global. An engine created afterwards sees both the
            // script-text and delegate forms: mul(2, 3) / 2 = 3.
            _manager.SetFunction("mul", "return a * b;", new List<string> { "a", "b" });
            _manager.SetFunction("half", new Func<double, double>(v => v / 2));
            var later = _manager.GetScriptEngine("made-after-globals");
            Assert.Equal(3.0, later.Run(null, "half(mul(2, 3))"));
            // A global name can be registered only once. A second registration throws
            // ArgumentException even when the body is of a different kind.
            Assert.Throws<ArgumentException>(() => _manager.SetFunction("mul", new Func<double, double>(v => v)));
        }

        [Fact]
        public void NamedEngine_KeepsItsOwnParameters()
        {
            var pricing = _manager.GetScriptEngine("pricing");
            // After creation, a name always returns the same engine instance.
            Assert.Same(pricing, _manager.GetScriptEngine("pricing"));
            // tax and rate come from the configuration loaded by InitScriptConfig. rate is also
            // visible on the default engine, while tax is checked here only on pricing.
            Assert.Equal(0.1, pricing.Run(null, "tax"));
            Assert.Equal(0.5, pricing.Run(null, "rate"));
            Assert.Equal(9.0, pricing.Run(null, "net(10)"));
            Assert.True(_manager.ContainsEngine("pricing"));

            var shipping = _manager.GetScriptEngine("shipping");
            // The shipping engine resolves its own parcels and also the global greet.
            Assert.Equal(3.0, shipping.Run(null, "parcels(25)"));
            Assert.Equal("hi ann", shipping.Run(null, "greet('ann')"));
        }

        [Fact]
        public void GetScriptEngine_WithoutCreate_FallsBackToDefault()
        {
            // With create false, an unknown name returns the default engine and registers nothing.
            // A null name also returns the default engine.
            Assert.Same(_manager.GetDefaultEngine(), _manager.GetScriptEngine("nowhere", false));
            Assert.False(_manager.ContainsEngine("nowhere"));
            Assert.Same(_manager.GetDefaultEngine(), _manager.GetScriptEngine(null));
        }

        [Fact]
        public void InitScriptConfig_GivesTheDefaultEngineEveryGlobal()
        {
            // Configured globals, both values and functions, must all be present on the default
            // engine.
            var engine = _manager.GetDefaultEngine();
            Assert.Equal(0.5, engine.Run(null, "rate"));
            Assert.Equal("default", engine.Run(null, "label"));
            Assert.Equal("ABC", engine.Run(null, "upper('abc')"));
            Assert.Equal(8.0, engine.Run(null, "twice(4)"));
            Assert.Equal(9.0, engine.Run(null, "thrice(3)"));
            Assert.Equal(42.0, engine.Run(null, "answer()"));
            Assert.Equal("hi ann", engine.Run(null, "greet('ann')"));
            // broken and the pricing-only net must both be undefined on the default engine.
            Assert.Equal("undefined", engine.Run(null, "typeof broken"));
            Assert.Equal("undefined", engine.Run(null, "typeof net"));
        }

        /// <summary>
        /// Supplies the object that new expression contexts expose as $C.
        /// </summary>
        private class OrderContextFactory : IScriptExpressionContextFactory
        {
            public object CreateExpressionContext()
            {
                return new Dictionary<string, object> { { "total", 12.5 } };
            }
        }

        [Fact]
        public void ExpressionContext_IsAvailableAsDollarC()
        {
            var context = ScriptExpressionContextManager.CreateScriptContext();
            // With no factory, $C is still declared but holds null.
            Assert.True(context.ContainsParameter("$C"));
            Assert.Null(context.GetParameter("$C"));
            ScriptExpressionContextManager.SetContextFactory(new OrderContextFactory());
            try
            {
                context = ScriptExpressionContextManager.CreateScriptContext();
                Assert.Equal(12.5, _manager.GetDefaultEngine().Run(context, "$C['total']"));
            }
            finally
            {
                // Restores the no-factory state, so other tests see a null $C again.
                ScriptExpressionContextManager.SetContextFactory(null);
            }
        }

        [Fact]
        public void ExtendedResolver_AddsPropertiesAndMethodsToClrObjects()
        {
            // The resolver is set on the shared manager and cleared in finally, so other tests run
            // without it.
            _manager.Resolver = new AccountResolver();
            try
            {
                var account = new Account { Balance = 1.5m };
                var engine = _manager.GetScriptEngine("resolved");
                // 1.5 * 100 = 150, returned to the test as a double.
                Assert.Equal(150.0, engine.Run(Context("acc", account), "acc.cents"));
                // The assignment goes through Set: 275 / 100m = 2.75 written back to Balance.
                engine.Run(Context("acc", account), "acc.cents = 275;");
                Assert.Equal(2.75m, account.Balance);
                Assert.Equal("owner: ann", engine.Run(Context("acc", account), "acc.describe('owner: ')"));
                // Real members keep working next to the virtual ones.
                Assert.Equal("ann", engine.Run(Context("acc", account), "acc.Owner"));
            }
            finally
            {
                _manager.Resolver = null;
            }
        }

        [Fact]
        public void AllowClr_GatesClrNamespaces()
        {
            var engine = _manager.GetDefaultEngine();
            var context = _manager.CreateContext();
            // AllowClr exposes CLR namespaces such as System.IO to the script.
            context.AllowClr = true;
            Assert.Equal("b.txt", engine.Run(context, "System.IO.Path.GetFileName('a/b.txt')"));

            // Turning on SecurityChecked for the same context hides System again, even though
            // AllowClr is still set.
            context.SecurityChecked = true;
            Assert.Equal("undefined", engine.Run(context, "typeof System"));

            // A context without AllowClr hides namespaces, yet objects passed in as parameters
            // keep their members.
            var closed = _manager.CreateContext();
            closed.SetParameter("account", new Account());
            Assert.Equal("undefined", engine.Run(closed, "typeof System"));
            Assert.Equal("ann", engine.Run(closed, "account.Owner"));
        }

        [Fact]
        public void FailingScript_ThrowsScriptExceptionWithTheScript()
        {
            var engine = _manager.GetDefaultEngine();
            // Runtime failures are wrapped in VALRELIOScriptException. The original exception is
            // the InnerException, and the script text is appended to the zh-CN message.
            var ex = Assert.Throws<VALRELIOScriptException>(() => engine.Run(null, "missingFunction()"));
            Assert.Equal("SCRIPT_000001$EXECUTE_SCRIPT_ERROR", ex.FormattedErrorCode);
            Assert.Equal("执行脚本错误：missingFunction()", ex.Message);
            Assert.NotNull(ex.InnerException);

            var compiled = engine.Compile("throw new Error('bad');");
            // An error thrown by the script itself is wrapped the same way in a compiled run.
            Assert.Throws<VALRELIOScriptException>(() => compiled.Run(null));
            // Unparseable source fails at Compile. Any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => engine.Compile("if ("));
        }
    }
}
