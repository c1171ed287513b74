/*
 * Tracks method calls in a set of seven counters: totals, rates, calls in flight, failures and
 * accumulated duration. InvokeAndModifyPerformanceCount wraps a callback. It marks the call on
 * entry, success or failure on exit, and the elapsed ticks in its finally block. The base class
 * maps each enum member to a counter by position.
 */
using System;

namespace VALRELIO.Runtime.Diagnostics
{
    /// <summary>
    /// 请求性能跟踪计数器
    /// </summary>
	public class MethodCallPerformanceCounters: PerformanceCountersBase
	{
		/// <summary>
		/// Member order must match _perfCounterNames, because each value is cast to int and used as
		/// an index into the counter array built from those names; Calls is 0 and CallDurationBase
		/// is 6.
		/// </summary>
		internal enum PerfCountersIDs
		{
			Calls,
			CallsPerSeconds,
			CallsOutstanding,
			CallsFailed,
			CallsFailedPerSecond,
            CallDuration,
            CallDurationBase,
		}

		private const string MethodInvokeCategoryName = "VALRELIO Platform 6.0.0.0 Method Invoke";
        private static String[] _perfCounterNames;

		static MethodCallPerformanceCounters()
		{
            _perfCounterNames = new[]{ "Calls", "Calls Per Second", "Calls Outstanding", "Calls Failed", "Call Failed Per Second", "Call Duration", "Call Duration Base" };
		}

        /// <summary>
		/// 请求性能计数器构造函数。
		/// </summary>
		/// <param name="countersName">性能计数器名称</param>
        public MethodCallPerformanceCounters(String countersName)
            : base(MethodInvokeCategoryName, countersName)
		{
		}

		public override String[] CounterNames
		{
			get
			{
				return _perfCounterNames;
			}
		}

		/// <summary>
		/// Writes information about method call request.
		/// </summary>
		public void MethodCalled()
		{
			this.Increment((int)PerfCountersIDs.Calls);
			this.Increment((int)PerfCountersIDs.CallsPerSeconds);
			// Raised here and lowered once by either MethodReturnedSuccess or MethodReturnedError,
			// so it counts calls still running.
			this.Increment((int)PerfCountersIDs.CallsOutstanding);
		}

		/// <summary>
		/// Writes information about failed method call.
		/// </summary>
		public void MethodReturnedError()
		{
			this.Increment((int)PerfCountersIDs.CallsFailed);
			this.Increment((int)PerfCountersIDs.CallsFailedPerSecond);
			this.Decrement((int)PerfCountersIDs.CallsOutstanding);
		}

		/// <summary>
		/// Writes information about success method call.
		/// </summary>
		public void MethodReturnedSuccess()
		{
			this.Decrement((int)PerfCountersIDs.CallsOutstanding);
		}

		/// <summary>
		/// Save call duration time.
		/// </summary>
		/// <param name="time">Value that is equal to: QueryPerformanceCounter() - StartTime</param>
		public void SaveCallDuration(long time)
		{
            // A zero or negative time adds nothing to the duration total, but the base still
            // counts one sample. For a start of 1000 and an end of 1500 ticks, 500 is added.
            if (time > 0L)
			    this.IncrementBy((int)PerfCountersIDs.CallDuration, time);
            this.Increment((int)PerfCountersIDs.CallDurationBase);
		}

		/// <summary>
        /// 执行回调，并调整请求响应的性能计数器。
		/// </summary>
		/// <param name="callback">指向无返回值方法的委托</param>
		public void InvokeAndModifyPerformanceCount(Action callback)
		{
			// Wraps the Action in a Func that returns null so both overloads share one timing
			// path.
			this.InvokeAndModifyPerformanceCount<object>(() =>
                                                                        {
                                                                            callback();
                                                                            return null;
                                                                        });
		}

		/// <summary>
        /// 执行回调，并调整请求响应的性能计数器。
		/// </summary>
		/// <typeparam name="T">指向有返回值方法的委托的值类型</typeparam>
		/// <param name="callback">指向有返回值方法的委托</param>
		/// <returns>回调的返回值</returns>
		public T InvokeAndModifyPerformanceCount<T>(Func<T> callback)
		{
			// The value -1 marks that no start time was taken, either because counters were off or
			// because the tick read failed.
			Int64 startTime = -1L; 
			try
			{
				if (PerformanceCounterUtils.PerformanceCountersEnabled)
				{
					MethodCalled();
					startTime = QueryPerformanceCounter();
				}
				var ret = callback.Invoke();
				if (PerformanceCounterUtils.PerformanceCountersEnabled)
				{
					MethodReturnedSuccess();
				}
				return ret;
			}
			catch (Exception)
			{
				if (PerformanceCounterUtils.PerformanceCountersEnabled)
				{
					MethodReturnedError();
				}
				// Rethrown after counting, so the caller sees the original exception with its
				// stack.
				throw;
			}
			finally
			{
				if (PerformanceCounterUtils.PerformanceCountersEnabled)
				{
					Int64 endTime = 0L;
					// Without a valid start the duration stays 0, so only the sample count moves.
					// The enabled flag is read again here because the scope can change while the
					// callback runs.
					if (startTime >= 0L && PerformanceCounterUtils.QueryPerformanceCounter(out endTime))
						endTime -= startTime;
					SaveCallDuration(endTime);
				}
			}
		}
	}
}
