/*
 * Applies one change to one counter of a set's array, for Decrement, Increment, IncrementBy and
 * Set alike. A null array, as after Dispose, makes each method return at once, and a null slot is
 * skipped. If the counter throws, the slot is cleared and the counter's instance released. Later
 * calls on that index then do nothing, and the failure is not passed to the caller.
 */
using System;

namespace VALRELIO.Runtime.Diagnostics
{
	/// <summary>
	/// 系统诊断性能的扩展
	/// </summary>
	internal static class SystemDiagnosticsPerformanceCountersExtension
	{
		/// <summary>
		/// 减少
		/// </summary>
		/// <param name="thisPtr"> 性能诊断计数器</param>
		/// <param name="counters"> 系统性能计数器数组</param>
		/// <param name="counterIndex">计数器下表</param>
        internal static void Decrement(this PerformanceCountersBase thisPtr, System.Diagnostics.PerformanceCounter[] counters, int counterIndex)
		{
			// Declared outside the try so the catch can release whichever counter was fetched.
			System.Diagnostics.PerformanceCounter performanceCounter = null;
			try
			{
			    // The array is null after Dispose, so calls made then return here.
			    if (counters == null) 
                    return;
			    performanceCounter = counters[counterIndex];
			    if (performanceCounter != null)
			    {
			        performanceCounter.Decrement();
			    }
			}
			catch
			{
			    if (counters == null) 
                    return;
			    // Clearing the slot means a counter that failed once is skipped on every later
			    // call.
			    counters[counterIndex] = null;
			    PerformanceCounterUtils.ReleasePerformanceCounter(ref performanceCounter);
			}
		}

	    /// <summary>
	    /// 增加
	    /// </summary>
	    /// <param name="thisPtr">  性能诊断计数器</param>
	    /// <param name="counters"> 系统性能计数器数组</param>
	    /// <param name="counterIndex">计数器下表</param>
        internal static void Increment(this PerformanceCountersBase thisPtr, System.Diagnostics.PerformanceCounter[] counters, int counterIndex)
		{
			System.Diagnostics.PerformanceCounter performanceCounter = null;
			try
			{
                if (counters == null)
                    return;
			    performanceCounter = counters[counterIndex];
			    if (performanceCounter != null)
			    {
			        performanceCounter.Increment();
			    }
			}
			catch
			{
                if (counters == null) 
                    return;
			    counters[counterIndex] = null;
			    PerformanceCounterUtils.ReleasePerformanceCounter(ref performanceCounter);
			}
		}

        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="thisPtr"> 性能诊断计数器</param>
        /// <param name="counters"> 系统性能计数器数组</param>
        /// <param name="counterIndex">计数器下表</param>
        internal static void IncrementBy(this PerformanceCountersBase thisPtr, System.Diagnostics.PerformanceCounter[] counters, int counterIndex, long time)
        {
            System.Diagnostics.PerformanceCounter performanceCounter = null;
            try
            {
                if (counters == null) 
                    return;
                performanceCounter = counters[counterIndex];
                if (performanceCounter != null)
                {
                    // The time is added as given; SaveCallDuration passes only positive tick
                    // counts.
                    performanceCounter.IncrementBy(time);
                }
            }
            catch
            {
                if (counters == null) 
                    return;
                counters[counterIndex] = null;
                PerformanceCounterUtils.ReleasePerformanceCounter(ref performanceCounter);
            }
        }


        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="thisPtr"> 性能诊断计数器</param>
        /// <param name="counters"> 系统性能计数器数组</param>
        /// <param name="counterIndex">计数器下表</param>
        internal static void Set(this PerformanceCountersBase thisPtr, System.Diagnostics.PerformanceCounter[] counters, int counterIndex, Int64 value)
        {
            System.Diagnostics.PerformanceCounter performanceCounter = null;
            try
            {
                if (counters == null)
                    return;
                performanceCounter = counters[counterIndex];
                if (performanceCounter != null)
                {
                    // Writing RawValue replaces the value outright instead of adjusting it.
                    performanceCounter.RawValue = value;
                }
            }
            catch
            {
                if (counters == null) 
                    return;
                counters[counterIndex] = null;
                PerformanceCounterUtils.ReleasePerformanceCounter(ref performanceCounter);
            }
        }
	}
}
