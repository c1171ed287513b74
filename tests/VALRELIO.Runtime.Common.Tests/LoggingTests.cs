/*
 * Tests logging end to end against the test folder's log.config. It covers trace, system and
 * exception records written to dated files under BaseLogPath, levels and filters that drop
 * records, begin and end groups, and a custom filter and writer named by type. Records reach the
 * files on a background thread. Each check therefore writes a marker and waits for it to appear,
 * taking earlier records as written by then. Guid suffixes keep each run's text unique, because
 * the files grow across runs.
 */
using System;
using System.IO;
using System.Linq;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Common.Logging.FileWriters;
using VALRELIO.Runtime.Common.Logging.Filters;
using VALRELIO.Runtime.Common.Logging.Model;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    /// <summary>A custom filter named by type in log.config: rejects the module its condition names.</summary>
    public class RejectModuleFilter : IGTPFilter
    {
        /// <summary>
        /// The condition string from log.config is taken as the module name to reject.
        /// </summary>
        private readonly string _module;

        public RejectModuleFilter(string condition)
        {
            _module = condition;
        }

        public bool EnableLog(FilterContext context)
        {
            // Returning false drops the record; every other module passes.
            return context.ModuleName != _module;
        }
    }

    /// <summary>An output named by type in log.config whose writes always fail.</summary>
    public class FailingWriter : ILogWriter
    {
        public void WriteFile(BaseLogRecord log)
        {
            // Every write throws, yet the tests still find their records in the files, so the
            // other outputs keep writing.
            throw new IOException("disk full");
        }
    }

    public class LoggingTests
    {
        public LoggingTests()
        {
            AppSetup.Init();
        }

        private static string DailyFile(DateTime now, string category = "trace")
        {
            // Daily files sit at BaseLogPath/year/month/category_day.log with unpadded numbers, so
            // month 3, day 7 of the trace category gives .../3/trace_7.log.
            return Path.Combine(VALRELIOLogManager.BaseLogPath, now.Year.ToString(), now.Month.ToString(), category + "_" + now.Day + ".log");
        }

        private static string WrittenAfter(string marker)
        {
            // Once the Info marker from Demo.Marker appears, records written before it are
            // expected in the file too.
            VALRELIOLogManager.GetLogger("Demo.Marker").WriteTraceLog(LogLevel.Info, marker);
            var file = DailyFile(DateTime.Now);
            Assert.True(AppSetup.WaitFor(() => File.Exists(file) && AppSetup.ReadShared(file).Contains(marker)), "marker not written");
            return AppSetup.ReadShared(file);
        }

        [Fact]
        public void TraceLog_IsWrittenToDailyAndHourlyFiles()
        {
            var text = "daily-" + Guid.NewGuid().ToString("N");
            var now = DateTime.Now;
            VALRELIOLogManager.GetLogger("Demo.Module").WriteTraceLog(LogLevel.Info, text);

            Assert.Contains(text, WrittenAfter("m1-" + Guid.NewGuid().ToString("N")));
            // Hourly files add a day folder, so hour 9 gives .../day/hourly_9.log.
            var hourly = Path.Combine(VALRELIOLogManager.BaseLogPath, now.Year.ToString(), now.Month.ToString(), now.Day.ToString(), "hourly_" + now.Hour + ".log");
            Assert.True(AppSetup.WaitFor(() => File.Exists(hourly) && AppSetup.ReadShared(hourly).Contains(text)));
            // BaseLogPath lies under the app directory's log folder.
            Assert.StartsWith(Path.Combine(AppSetup.AppDirectory, "log"), VALRELIOLogManager.BaseLogPath);
        }

        [Fact]
        public void LevelsAndFilters_DropWhatTheConfigurationExcludes()
        {
            var id = Guid.NewGuid().ToString("N");
            // Each write checks one rule, with the id keeping its text unique: Debug here,
            // Other.Module, Tests.Moodule, Demo.Rejected and the user 7 session are each dropped,
            // while Tests.Module at Warn is kept.
            VALRELIOLogManager.GetLogger("Demo.Module").WriteTraceLog(LogLevel.Debug, "debug-" + id);
            VALRELIOLogManager.GetLogger("Other.Module").WriteTraceLog(LogLevel.Error, "other-" + id);
            VALRELIOLogManager.GetLogger("Tests.Module").WriteTraceLog(LogLevel.Warn, "single-" + id);
            VALRELIOLogManager.GetLogger("Tests.Moodule").WriteTraceLog(LogLevel.Warn, "double-" + id);
            VALRELIOLogManager.GetLogger("Demo.Rejected").WriteTraceLog(LogLevel.Error, "custom-" + id);
            // User 7's session is current only around the one write that must be dropped.
            DataContextManager.SessionContext = new SessionContext("7", 2052, "k");
            try
            {
                VALRELIOLogManager.GetLogger("Demo.Module").WriteTraceLog(LogLevel.Error, "user7-" + id);
            }
            finally
            {
                DataContextManager.SessionContext = null;
            }

            // The content after the marker is read once and checked for each text.
            var content = WrittenAfter("m2-" + id);
            Assert.DoesNotContain("debug-" + id, content);
            Assert.DoesNotContain("other-" + id, content);
            Assert.Contains("single-" + id, content);
            Assert.DoesNotContain("double-" + id, content);
            Assert.DoesNotContain("custom-" + id, content);
            Assert.DoesNotContain("user7-" + id, content);
        }

        [Fact]
        public void BeginEndGroup_AreWritten()
        {
            var log = VALRELIOLogManager.GetLogger("Demo.Group");
            var id = Guid.NewGuid().ToString("N");
            var group = log.BeginWriteTraceLog(LogLevel.Info, "begin-" + id);
            // long.MinValue means no group was begun, as with Debug below the level; Info gives a
            // real id.
            Assert.NotEqual(long.MinValue, group);
            // The end text comes from a callback handed a format function, here "end-{0}" with the
            // id.
            log.EndWriteTraceLog(group, LogLevel.Info, m => m("end-{0}", id));
            Assert.Equal(long.MinValue, log.BeginWriteTraceLog(LogLevel.Debug, "below level"));
            Assert.True(log.EnableWriteTraceLog(LogLevel.Info));
            Assert.False(log.EnableWriteTraceLog(LogLevel.Debug));

            var content = WrittenAfter("m3-" + id);
            Assert.Contains("begin-" + id, content);
            Assert.Contains("end-" + id, content);
        }

        [Fact]
        public void SystemAndExceptionWrites_GoToTheirOwnCategories()
        {
            var log = VALRELIOLogManager.GetLogger("Demo.Own");
            var id = Guid.NewGuid().ToString("N");
            // The Debug system write is dropped, and the callback form writes system-id.
            log.WriteSystemLog(LogLevel.Debug, "below-" + id);
            log.WriteSystemLog(LogLevel.Info, m => m("system-{0}", id));
            // The ArgumentException must not be written, but the loader exception inside
            // ReflectionTypeLoadException must be.
            log.WriteExceptionLog(new ArgumentException("excluded-" + id));
            log.WriteExceptionLog(new System.Reflection.ReflectionTypeLoadException(new Type[2], new Exception[] { null, new IOException("loader-" + id) }));
            // Request id 5 and user "42" must appear as quoted fields before the exception type on
            // the boom line.
            DataContextManager.CreateNewEmptyRequestContext(5);
            DataContextManager.SessionContext = new SessionContext("42", 2052, "k");
            try
            {
                log.WriteExceptionLog(new InvalidOperationException("boom-" + id), "failed");
            }
            finally
            {
                DataContextManager.RequestContext = null;
                DataContextManager.SessionContext = null;
            }

            var system = DailyFile(DateTime.Now, "system");
            var exception = DailyFile(DateTime.Now, "exception");
            Assert.True(AppSetup.WaitFor(() => File.Exists(system) && AppSetup.ReadShared(system).Contains("system-" + id)));
            Assert.True(AppSetup.WaitFor(() => File.Exists(exception) && AppSetup.ReadShared(exception).Contains("boom-" + id)));
            Assert.DoesNotContain("below-" + id, AppSetup.ReadShared(system));
            var exceptions = AppSetup.ReadShared(exception);
            Assert.Contains("\"5\",\"42\",\"System.InvalidOperationException\"", exceptions.Split('\n').Single(line => line.Contains("boom-" + id)));
            Assert.DoesNotContain("excluded-" + id, exceptions);
            Assert.Contains("loader-" + id, exceptions);
            // Exception records go to their own file and not to the trace file.
            Assert.DoesNotContain("boom-" + id, WrittenAfter("m4-" + id));
        }

        [Fact]
        public void GetLogger_WithoutName_Throws()
        {
            // An empty name throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => VALRELIOLogManager.GetLogger(""));
        }
    }
}
