/*
 * Base for a named set of performance counters in one category. The constructor sizes an array
 * from CounterNames and, if the set is enabled, creates each counter through
 * PerformanceCounterUtils and zeroes it. Subclasses touch counters by index through Increment,
 * IncrementBy and Decrement. These go through extension methods that ignore a null array or slot
 * and drop a failing counter. Dispose releases the instances once and nulls the array, after which
 * those calls do nothing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;

namespace VALRELIO.Runtime.Diagnostics
{
    /// <summary>
    /// 性能计数器基类
    /// </summary>
    public abstract class PerformanceCountersBase : IDisposable
    {
        /// <summary>
        /// 默认实现，全都是Counter，而非SampleCounter
        /// </summary>
        public abstract String[] CounterNames { get; }
        /// <summary>
        /// Holds 0 until Dispose runs, then 1; Interlocked.Exchange on it lets only the first
        /// Dispose call release the counters.
        /// </summary>
        protected Int32 _isDisposed;

        protected PerformanceCountersBase()
        {
        }

        protected String CountersName
        {
            get;
            private set;
        }

        protected String CategoryName
        {
            get;
            private set;
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _isDisposed, 1) == 0)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// 性能计数器实例名称
        /// </summary>
        public String InstanceName
        {
            get;
            private set;
        }

        /// <summary>
        /// With countersName Orders and a product code P, the instance name is Orders@P;
        /// CountersName keeps the plain name for the enabled check.
        /// </summary>
        internal void CreateFriendlyInstanceName(string countersName)
        {
            //加后缀确保性能计数器名称当前进程唯一性。
            InstanceName = countersName + "@" + VALRELIOConfigurationManager.ProductCode;
            CountersName = countersName;
        }

        /// <summary>
        /// 性能计数器类。
        /// </summary>
        /// <param name="categoryName">性能计数器种类名称。</param>
        /// <param name="countersName">计数器名称。首字母大写。</param>
        protected PerformanceCountersBase(string categoryName, String countersName)
        {
            CategoryName = categoryName;
            CreateFriendlyInstanceName(countersName);
            // CounterNames is read from the base constructor, before the subclass constructor body
            // runs, so an override must not depend on instance fields set there;
            // MethodCallPerformanceCounters returns a static array.
            Int32 countersLength = CounterNames.Length;
            // The array exists even when counters are disabled, holding only nulls, so Initialized
            // reads true until Dispose.
            Counters = new PerformanceCounter[countersLength];

            if (!EnabledCounters())
            {
                return;
            }
            Init();
        }

        protected virtual void Init()
        {
            Int32 countersLength = Counters.Length;
            for (Int32 i = 0; i < countersLength; i++)
            {
                // Requested with Process lifetime under the shared InstanceName, one counter per
                // name and in CounterNames order, so each index matches the subclass enum.
                PerformanceCounter performanceCounter = PerformanceCounterUtils.GetPerformanceCounter(CategoryName,
                                                                                                      CounterNames[i],
                                                                                                      InstanceName,
                                                                                                      PerformanceCounterInstanceLifetime.Process);
                if (performanceCounter == null)
                {
                    // A null counter, from Off scope or a failed creation, stops the loop and
                    // leaves this and all later slots null; the extension methods skip null slots.
                    return;
                }
                try
                {
                    // Zeroing the raw value starts each counter of a new set from 0. If that
                    // fails, the counter is released and creation stops, leaving later slots null.
                    performanceCounter.RawValue = 0;
                    Counters[i] = performanceCounter;
                }
                catch(Exception) 
                {
                    PerformanceCounterUtils.ReleasePerformanceCounter(ref performanceCounter);
                    IGTPLog counterLogger = VALRELIOLogManager.GetLogger<MethodCallPerformanceCounters>();
                    counterLogger.WriteTraceLog(LogLevel.Error, m => m("创建性能计数器失败。categoryName:{0}, counterName:{1}, instanceName:{2}", CategoryName, CounterNames[i], InstanceName));
                    break;
                }
            }
        }

        private Boolean EnabledCounters()
        {
            // Because && binds tighter than ||, All scope needs no section, while Default scope
            // also needs a non-null section that enables CountersName.
            var section = VALRELIOConfigurationManager.GetSection<DiagnosticsSection>();
            // All scope turns every set on; Default scope only the sets switched on in the section.
            return PerformanceCounterUtils.Scope == PerformanceCounterScope.All ||
                PerformanceCounterUtils.MinimalPerformanceCountersEnabled &&
                section != null && section.IsEnabled(CountersName);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Counters are released whatever the scope is now, since it may have turned Off after
            // they were created.
            if (disposing)
            {
                // free managed resources
                var counters = Counters;
                // A null array gives a length of 0, and the loop is skipped.
                Int32 countersLength = counters != null ? counters.Length : 0;
                for (Int32 i = 0; i < countersLength; i++)
                {
                    var performanceCounter = counters[i];
                    if (performanceCounter != null)
                    {
                        PerformanceCounterUtils.ReleasePerformanceCounter(ref performanceCounter);
                    }
                    counters[i] = null;
                }
                // With the array gone, the extension methods return at once, so counter calls made
                // after Dispose do nothing.
                Counters = null;
            }
        }

        #region methods

        internal PerformanceCounter[] Counters { get; set; }

        /// <summary>
        /// 是否已经被初始化。
        /// </summary>
        internal Boolean Initialized
        {
            get 
            { 
                // Counters is null only after Dispose, so this tracks disposal rather than whether
                // counters were actually created.
                return Counters != null;
            }
        }

        /// <summary>
        /// Increments specifed counter by 1.
        /// </summary>
        /// <param name="counter"></param>
        protected void Increment(int counter)
        {
            // Passes the current array; the extension method ignores a null array or slot.
            this.Increment(Counters, counter);
        }

        /// <summary>
        /// 类型增加某数值
        /// </summary>
        /// <param name="counter"></param>
        /// <param name="time"></param>
        protected void IncrementBy(int counter, long time)
        {
            this.IncrementBy(Counters, counter, time);
        }

        /// <summary>
        /// Decrements specified counter by 1.
        /// </summary>
        /// <param name="counter"></param>
        protected void Decrement(int counter)
        {
            this.Decrement(Counters, counter);
        }
        #endregion


        #region statics

        /// <summary>
        /// Returns -1 when the tick read fails or throws, which MethodCallPerformanceCounters
        /// treats as no start time.
        /// </summary>
        public static Int64 QueryPerformanceCounter()
        {
            Int64 rt;
            try
            {
                if (!PerformanceCounterUtils.QueryPerformanceCounter(out rt))
                    return -1L;
            }
            catch (Exception ex)
            {
                logger.WriteTraceLog(LogLevel.Error, m => m("执行QueryPerformanceCounter出错: {0}", ex.Message));
                return -1L;
            }
            return rt;
        }

        /// <summary>
        /// Static, so it is set when the type initializes, before any constructor or the static
        /// QueryPerformanceCounter uses it.
        /// </summary>
        protected static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<PerformanceCountersBase>();

        #endregion
    }
}
