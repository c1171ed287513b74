/*
 * Selects how broadly performance counters apply: off, all or the default set.
 */
namespace VALRELIO.Runtime.Diagnostics
{
    public enum PerformanceCounterScope
    {
        Off,
        All,
        Default,
    }
}
