/*
 * Creates Windows performance counters for the counter sets and keeps every one it creates in a
 * shared list. It removes their instances once, when the domain unloads, the process exits or an
 * unhandled exception ends it. The scope read from DiagnosticsSection gates creation: Off disables
 * everything and Default is the minimal scope. A SecurityException while binding a counter under
 * Default turns the scope to Off for the whole process. Timing uses Stopwatch ticks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;

namespace VALRELIO.Runtime.Diagnostics
{
	/// <summary>
	/// PerformanceCounter Helper methods
	/// </summary>
	public static class PerformanceCounterUtils
	{
		private static readonly List<PerformanceCounter> _counters;
		/// <summary>
		/// Guards _counters and _cleanupCalled, since counters can be created and cleaned up on
		/// different threads.
		/// </summary>
		private static readonly Object _lockObject;
		/// <summary>
		/// Set once under the lock, so the three shutdown events run the cleanup at most one time.
		/// </summary>
		private static Boolean _cleanupCalled;
	    private static PerformanceCounterScope _scope;

		/// <summary>
		/// High-resolution tick counter, read through Stopwatch, which uses the same counter on
		/// Windows.
		/// </summary>
		public static bool QueryPerformanceCounter(out Int64 time)
		{
			time = Stopwatch.GetTimestamp();
			// Always succeeds; the bool result lets callers treat a failed read as no reading.
			return true;
		}
        
        public static PerformanceCounterScope Scope
        {
            set
            {
                _scope = value;
            }
            get
            {
                return _scope;
            }
        }

        internal static Boolean MinimalPerformanceCountersEnabled
        {
            get
            {
                // Holds only for Default scope, so it is false under All, which EnabledCounters
                // checks separately.
                return _scope == PerformanceCounterScope.Default;
            }
        }

        public static Boolean PerformanceCountersEnabled
        {
            get
            {
                // True for Default and All, false only for Off.
                return _scope != PerformanceCounterScope.Off;
            }
        }

		static PerformanceCounterUtils()
		{
            // Reads the scope once here; later changes come through the Scope setter or the
            // SecurityException path in CreateCounter.
            var section = VALRELIOConfigurationManager.GetSection<DiagnosticsSection>();
		    _scope = section.Scope;
            _lockObject = new Object();
			_counters = new List<PerformanceCounter>();
            // Each of the three events leads to Cleanup, which runs once.
            AppDomain.CurrentDomain.DomainUnload += UnloadEventHandler;
            AppDomain.CurrentDomain.ProcessExit += ExitEventHandler;
            AppDomain.CurrentDomain.UnhandledException += ExceptionEventHandler;
		}

		internal static PerformanceCounter GetPerformanceCounter(string categoryName, string perfCounterName, string instanceName,
			PerformanceCounterInstanceLifetime instanceLifetime)
		{
            // Default scope also makes PerformanceCountersEnabled true, so this returns null only
            // when the scope is Off.
            if (!PerformanceCountersEnabled && !MinimalPerformanceCountersEnabled)
                return null;

			return GetPerformanceCounterInternal(categoryName, perfCounterName, instanceName, instanceLifetime);
		}

		internal static PerformanceCounter GetPerformanceCounterInternal(string categoryName, string perfCounterName, string instanceName,
			PerformanceCounterInstanceLifetime instanceLifetime)
		{
            PerformanceCounter result = null;
			var logger = VALRELIOLogManager.GetLogger(typeof(PerformanceCounterUtils));
            logger.WriteTraceLog(LogLevel.Debug, m => m("开始初始化性能计数器。category: {0}, name: {1}, instance:{2}", categoryName, perfCounterName, instanceName));
			try
			{
				// Asserts unrestricted counter permission for the creation only; the finally block
				// reverts it even when creation throws.
				new PerformanceCounterPermission(PermissionState.Unrestricted).Assert();
				try
				{
					// Any exception from CreateCounter leaves result null, so the method returns
					// null and nothing is tracked.
					result = CreateCounter(categoryName, perfCounterName, instanceName, instanceLifetime);
				}
				catch
				{
					if (result != null)
					{
						if (!result.ReadOnly)
						{
							try
							{
								result.RemoveInstance();
							}
							catch
							{
							}
						}
						result = null;
					}
				}
			}
			finally
			{
				CodeAccessPermission.RevertAssert();
			}
			// Tracked so that Cleanup removes the instance when the domain unloads or the process exits.
			if (result != null)
			{
				lock (_lockObject)
				{
					_counters.Add(result);
				}
			}
		    return result;
		}

        private static PerformanceCounter CreateCounter(string categoryName, string perfCounterName, string instanceName,
           PerformanceCounterInstanceLifetime instanceLifetime)
        {
            PerformanceCounter counter = new PerformanceCounter
            {
                CategoryName = categoryName,
                CounterName = perfCounterName,
                InstanceName = instanceName,
                ReadOnly = false,
                InstanceLifetime = instanceLifetime
            };
            try
            {
                // Reading RawValue makes the counter bind to its category and instance now. A
                // missing category or counter therefore surfaces here as InvalidOperationException
                // and is rethrown.
                Int64 val = counter.RawValue;
            }
            catch (InvalidOperationException)
            {
                counter = null;
                throw;
            }
            catch (SecurityException)
            {
                // Under Default scope a SecurityException switches counters off for the whole
                // process, yet this counter is still returned; under All scope the exception is
                // ignored.
                if (MinimalPerformanceCountersEnabled)
                    _scope = PerformanceCounterScope.Off;
            }
            return counter;
        }

		internal static void ReleasePerformanceCounter(ref PerformanceCounter counter)
		{
			if (counter != null)
			{
				try
				{
					// The caller's reference is cleared only after a successful removal; on
					// failure the error is swallowed and the reference kept.
					counter.RemoveInstance();
					counter = null;
				}
				catch(Exception)
				{
				}
			}
		}

        private static void ExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // Only a terminating exception triggers cleanup.
            if (e.IsTerminating)
                Cleanup();
        }

        private static void ExitEventHandler(Object sender, EventArgs e)
		{
		    Cleanup();
		}

		private static void UnloadEventHandler(Object sender, EventArgs e)
		{
		    Cleanup();
		}

	    private static void Cleanup()
		{
			lock (_lockObject)
			{
				if (!_cleanupCalled)
				{
					_cleanupCalled = true;
					if (_counters != null)
					{
						foreach (PerformanceCounter counter in _counters)
						{
							// Instances are removed only while shutdown has not started. An
							// InvalidOperationException or Win32Exception on removal is logged,
							// and the loop goes on to the next counter.
							if (!Environment.HasShutdownStarted && counter != null)
							{
								var logger = VALRELIOLogManager.GetLogger(typeof(PerformanceCounterUtils));
                                try
                                {
                                    counter.RemoveInstance();
                                }
                                catch (InvalidOperationException e)
                                {
                                    logger.WriteTraceLog(LogLevel.Error, m => m("移除性能计数器时出错: {0}", e.Message));
                                }
                                catch (Win32Exception e)
                                {
                                    logger.WriteTraceLog(LogLevel.Error, m => m("移除性能计数器时出错: {0}", e.Message));
                                }
							}
						}
					}
				}
			}
		}
	}
}
