/*
 * Exercises LogWriter, which writes lines to a "<name without spaces>.log" file in a directory,
 * puts a CSV header row first in each file, and rolls full logs into numbered .bak backups. It
 * also recovers from a failed open and a failed roll. One test reaches it through LogManager and a
 * TextWriterTraceListener, and the others call WriteLine directly. Each test uses a fresh
 * directory named with a GUID and deletes it afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace LANDETRO.Common.Tests
{
    public class LogWriterTests
    {
        private const string Header = "Date,Time,Milliseconds,Log Level,Process ID,Thread ID,Event Type,Source,Description";

        [Fact]
        public void EntriesFollowTheHeaderAndRollIntoBackupsPastTheMaximumSize()
        {
            // LogWriter names a mutex after the directory, and .NET on Linux refuses a '/' in it.
            string directory = "LogWriterTest" + Guid.NewGuid().ToString("N");
            // Writes fail while the directory is missing, as the second test shows.
            Directory.CreateDirectory(directory);
            // Room for the header, but not for an entry beside it.
            var listener = new TextWriterTraceListener(new LogWriter(directory, "Test Log", Header.Length + 10, 2));
            // Routes LogManager output into the LogWriter. The finally block removes the listener
            // before deleting the directory, so later tests do not write into it.
            Trace.Listeners.Add(listener);
            try
            {
                string log = Path.Combine(directory, "TestLog.log");
                LogManager.Info("App", "entry {0}", 1);
                // Entry 1 lands beside the header even though together they pass the limit, so any
                // roll happens on a later write.
                Assert.Equal(new[] { Header, "App: entry 1" }, File.ReadAllLines(log));

                // Entry 2 moves the log holding entry 1 into TestLog.bak. Entry 3 shifts
                // TestLog.bak into TestLog1.bak and the log into TestLog.bak. Entry 4 repeats that
                // shift, so entry 1 is dropped and exactly three files remain.
                for (int i = 2; i <= 4; i++)
                {
                    LogManager.Info("App", "entry {0}", i);
                }

                Assert.Equal(new[] { Header, "App: entry 4" }, File.ReadAllLines(log));
                Assert.Equal(new[] { Header, "App: entry 3" }, File.ReadAllLines(Path.Combine(directory, "TestLog.bak")));
                Assert.Equal(new[] { Header, "App: entry 2" }, File.ReadAllLines(Path.Combine(directory, "TestLog1.bak")));
                Assert.Equal(3, Directory.GetFiles(directory).Length);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void AFailedOpenIsRetriedOnTheNextWrite()
        {
            string directory = "LogWriterTest" + Guid.NewGuid().ToString("N");
            var writer = new LogWriter(directory, "Test", -1, 0);
            // The directory does not exist yet, so the open fails and "lost" is discarded without
            // an exception.
            writer.WriteLine("lost");
            Directory.CreateDirectory(directory);
            try
            {
                // The open is attempted again here. The new file starts with the header and holds
                // only "kept".
                writer.WriteLine("kept");
                Assert.Equal(new[] { Header, "kept" }, File.ReadAllLines(Path.Combine(directory, "Test.log")));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void AFailedRollReleasesTheLockForOtherThreads()
        {
            string directory = "LogWriterTest" + Guid.NewGuid().ToString("N");
            // A folder in the place of the backup makes the copy fail.
            string backup = Directory.CreateDirectory(Path.Combine(directory, "Test.bak")).FullName;
            // With a maximum size of 0, the first WriteLine already tries to roll, and the
            // Test.bak folder makes the copy throw.
            var writer = new LogWriter(directory, "Test", 0, 1);
            try
            {
                Assert.ThrowsAny<Exception>(() => writer.WriteLine("entry 1"));
                Directory.Delete(backup);

                // Writing from another thread would block, and Wait would time out, if the failed
                // call had kept the lock.
                Assert.True(Task.Run(() => writer.WriteLine("entry 2")).Wait(TimeSpan.FromSeconds(10)));
                // Once the folder is gone the roll succeeds, and the fresh log holds only the
                // header and entry 2.
                Assert.Equal(new[] { Header, "entry 2" }, File.ReadAllLines(Path.Combine(directory, "Test.log")));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
