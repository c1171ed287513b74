using System;
using System.IO;
using System.Threading;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Runtime.Common.Tests
{
    /// <summary>
    /// Initializes the library once, as an application does at its start, from the Biz folder
    /// above the test binaries.
    /// </summary>
    internal static class AppSetup
    {
        private static readonly object Sync = new object();
        private static bool _done;

        public static void Init()
        {
            lock (Sync)
            {
                if (_done) return;
                VALRELIOApplicationManager.Initialize();
                _done = true;
            }
        }

        public static string AppDirectory
        {
            get { Init(); return VALRELIOConfigurationManager.AppDirectory; }
        }

        /// <summary>Waits for a condition that a background thread makes true.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        public static string ReadShared(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(fs))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
