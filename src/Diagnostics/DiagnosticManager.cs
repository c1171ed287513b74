/*
 * Loads the optional diagnostics assembly by name once, in the static constructor, and exposes its
 * report handler and report text through reflection. A failed load is swallowed and leaves the
 * assembly and types null. ExistDiagnosticAssembly reports that state, and the other methods check
 * it or depend on it.
 */
using System;
using System.Reflection;
using System.Web;

namespace VALRELIO.Runtime.Diagnostics
{
    public static class DiagnosticManager
    {
        private static Assembly _diagnosticAssembly;
        private static Type _diagnosticReportManagerType;
        private static Type _reportHandlerType;
        private static IHttpHandler _handler;

        static DiagnosticManager()
        {
            AssemblyName assemblyName = new AssemblyName("VALRELIO.Runtime.Diagnostics");
            // Any load failure, such as a missing assembly, leaves the fields null instead of
            // failing the type initializer.
            try
            {
                _diagnosticAssembly = Assembly.Load(assemblyName);
                if (_diagnosticAssembly != null)
                {
                    _reportHandlerType = _diagnosticAssembly.GetType("VALRELIO.Runtime.Diagnostics.ReportHandler");
                    _diagnosticReportManagerType = _diagnosticAssembly.GetType("VALRELIO.Runtime.Diagnostics.DiagnosticReportManager");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 判断当前环境下是否存在诊断组件
        /// </summary>
        public static bool ExistDiagnosticAssembly()
        {
            return _diagnosticAssembly != null;
        }

        public static IHttpHandler GetDiagnosticReportHandler()
        {
            if (_handler != null)
            {
                return _handler;
            }
            try
            {
                IHttpHandler handler = _reportHandlerType != null ? (IHttpHandler)Activator.CreateInstance(_reportHandlerType) : null;
                if (handler == null)
                {
                    return null;
                }
                // Only a handler that says it is reusable is cached; a non-reusable one is created
                // anew on each call. Any construction failure gives null.
                if (handler.IsReusable)
                {
                    _handler = handler;
                }
                return handler;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string Report()
        {
            // Calls the public static DiagnosticReportString with no arguments. Callers must first
            // check ExistDiagnosticAssembly, because a null type or a missing method throws here.
            MethodInfo info = _diagnosticReportManagerType.GetMethod("DiagnosticReportString",
                BindingFlags.Static | BindingFlags.Public);
            return (string)info.Invoke(null, null);
        }
    }
}
