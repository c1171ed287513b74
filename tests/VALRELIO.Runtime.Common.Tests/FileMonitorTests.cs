/*
 * Tests FileMonitor, built with a period in milliseconds, which raises FileChanged and FileDeleted
 * with the full paths of the watched files involved. Each test works in its own temp folder and
 * stops the monitor before deleting it.
 */
using System;
using System.IO;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class FileMonitorTests
    {
        [Fact]
        public void WatchedFile_RaisesChangeAndDeleteEvents()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "watched.txt");
            File.WriteAllText(file, "one");
            string[] changed = null, deleted = null;
            // The 100 ms period keeps each wait short.
            var monitor = new FileMonitor(100);
            monitor.FileChanged += (s, e) => changed = e.FilePathes;
            monitor.FileDeleted += (s, e) => deleted = e.FilePathes;
            monitor.AddFileToMonitor(file);
            monitor.Start();
            try
            {
                File.WriteAllText(file, "two");
                // Moving the write time a minute ahead makes the change visible even if the
                // rewrite lands in the same timestamp tick.
                File.SetLastWriteTime(file, DateTime.Now.AddMinutes(1));
                Assert.True(AppSetup.WaitFor(() => changed != null));
                // The reported path must equal the file's FileInfo full name.
                Assert.Equal(new FileInfo(file).FullName, changed[0]);

                File.Delete(file);
                Assert.True(AppSetup.WaitFor(() => deleted != null));
                Assert.Equal(new FileInfo(file).FullName, deleted[0]);
            }
            finally
            {
                // The monitor stops before its folder is deleted.
                monitor.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Constructor_RejectsNonPositivePeriod()
        {
            // A period of 0 is refused, so it must be positive.
            Assert.Throws<ArgumentOutOfRangeException>(() => new FileMonitor(0));
        }
    }
}
