/*
 * Tests method call performance counters against the scope setting and per-name switches, the
 * duration recorded for a call, and DiagnosticManager when its optional assembly is absent. The
 * constructor makes sure the counter category exists before any counters are made. CountsCalls
 * reads the Calls counter of a marker instance to tell whether a given counters name counted a
 * call. PerformanceCounterUtils.Scope is static, so the test that changes it restores Default in
 * finally.
 */
using System;
using System.Diagnostics;
using System.Threading;
using VALRELIO.Runtime.Diagnostics;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class DiagnosticsTests
    {
        /// <summary>
        /// The name MethodCallPerformanceCounters writes under, since the tests read counters back
        /// by it.
        /// </summary>
        private const string Category = "VALRELIO Platform 6.0.0.0 Method Invoke";

        public DiagnosticsTests()
        {
            AppSetup.Init();
            // As an installer would: the category must exist before counters are made.
            if (!PerformanceCounterCategory.Exists(Category))
            {
                var data = new CounterCreationDataCollection();
                // Every counter is NumberOfItems64, so each holds a plain raw count that the tests
                // compare.
                foreach (var name in new[] { "Calls", "Calls Per Second", "Calls Outstanding", "Calls Failed", "Call Failed Per Second", "Call Duration", "Call Duration Base" })
                {
                    data.Add(new CounterCreationData(name, name, PerformanceCounterType.NumberOfItems64));
                }
                // MultiInstance, so each counters name, and the marker, is its own instance.
                PerformanceCounterCategory.Create(Category, "method calls", PerformanceCounterCategoryType.MultiInstance, data);
            }
        }

        /// <summary>
        /// True when the counters made for the name count a call. Mono keeps one value per counter
        /// for all instances, so the value is marked first: counters that are made reset it.
        /// </summary>
        private static bool CountsCalls(string countersName)
        {
            // With the marker set to 100, a value of 1 afterwards means counters were made, reset
            // it and counted the one call. Any other value counts as not counted.
            using (var marker = new PerformanceCounter(Category, "Calls", "marker", false))
            {
                marker.RawValue = 100;
            }
            using (var counters = new MethodCallPerformanceCounters(countersName))
            {
                counters.InvokeAndModifyPerformanceCount(() => { });
            }
            using (var reader = new PerformanceCounter(Category, "Calls", "marker", true))
            {
                return reader.RawValue == 1;
            }
        }

        [Fact]
        public void CountersFollowScopeAndSwitches()
        {
            Assert.Equal(PerformanceCounterScope.Default, PerformanceCounterUtils.Scope);
            try
            {
                // Under Default scope only some names count: "On" does, while "Off" and an
                // unlisted name do not.
                Assert.True(CountsCalls("On"));
                Assert.False(CountsCalls("Off"));
                Assert.False(CountsCalls("Unlisted"));

                PerformanceCounterUtils.Scope = PerformanceCounterScope.All;
                // Scope All counts even a name that is not listed.
                Assert.True(CountsCalls("Unlisted2"));

                PerformanceCounterUtils.Scope = PerformanceCounterScope.Off;
                // Scope Off stops counting even for a name that counts under Default.
                Assert.False(CountsCalls("On2"));
            }
            finally
            {
                PerformanceCounterUtils.Scope = PerformanceCounterScope.Default;
            }
        }

        [Fact]
        public void CountedCall_RecordsItsDuration()
        {
            using (var counters = new MethodCallPerformanceCounters("On"))
            {
                // The 20 ms sleep makes the recorded duration greater than zero.
                counters.InvokeAndModifyPerformanceCount(() => Thread.Sleep(20));
            }
            using (var reader = new PerformanceCounter(Category, "Call Duration", "On", true))
            {
                Assert.True(reader.RawValue > 0);
            }
        }

        [Fact]
        public void DiagnosticManager_WithoutOptionalAssembly()
        {
            // Without the optional assembly, there is no report handler and Report throws.
            Assert.False(DiagnosticManager.ExistDiagnosticAssembly());
            Assert.Null(DiagnosticManager.GetDiagnosticReportHandler());
            Assert.ThrowsAny<Exception>(() => DiagnosticManager.Report());
        }
    }
}
