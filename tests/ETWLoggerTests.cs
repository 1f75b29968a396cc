/*
 * Tests ETWLogger's levels by reading back lines from the file named by ADVAPI32_STUB_LOG and the
 * *.log files under the folder given in MONO_EVENTLOG_TYPE. The static constructor sets both under
 * a fresh temp folder. Each expected ETW line is a level number, 0x400, the calling method's name
 * and the message, with critical 1, error 2, warning 3, info 4 and debug 5. Only error and
 * critical also reach the event log, prefixed with [Main].
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRALAZO.Tests
{
    /// <summary>
    /// ETW reaches the stand-in of stubs/, which writes each event to the file ADVAPI32_STUB_LOG
    /// names; the event log is Mono's, kept under the folder MONO_EVENTLOG_TYPE names. Both are set
    /// before ETWLogger starts.
    /// </summary>
    public class ETWLoggerTests
    {
        /// <summary>
        /// The random folder name keeps runs apart; the paths are static, so every test in the
        /// class appends to the same files, and the assertions look for single lines rather than
        /// whole contents.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "bralazo-" + Guid.NewGuid().ToString("N"));
        static readonly string EtwFile = Path.Combine(Folder, "etw.log");
        static readonly string EventLogFolder = Path.Combine(Folder, "eventlog");

        /// <summary>
        /// The static constructor runs before any test in this class touches ETWLogger, so the
        /// variables are in place when logging starts.
        /// </summary>
        static ETWLoggerTests()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("ADVAPI32_STUB_LOG", EtwFile);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
        }

        static string[] EtwLines()
        {
            // No file exists until the first event is written, so an empty array stands for
            // "nothing logged yet".
            return File.Exists(EtwFile) ? File.ReadAllLines(EtwFile) : new string[0];
        }

        static string EventLogText()
        {
            // The event log folder may not exist yet either; an empty string lets the later
            // Contains checks fail cleanly.
            if (!Directory.Exists(EventLogFolder)) return "";
            return string.Join("\n", Directory.GetFiles(EventLogFolder, "*.log", SearchOption.AllDirectories)
                .Select(File.ReadAllText));
        }

        [Fact]
        public void ErrorAndCriticalReachEtwAndEventLog()
        {
            ETWLogger.LOG_ERROR("device lost");
            ETWLogger.LOG_CRITICAL(new ArgumentException("bad"));

            string[] etw = EtwLines();
            Assert.Contains("2 0x400 ErrorAndCriticalReachEtwAndEventLog: device lost", etw);
            // An exception is logged as its bracketed code followed by its message.
            Assert.Contains("1 0x400 ErrorAndCriticalReachEtwAndEventLog: [80070057]bad", etw);
            string log = EventLogText();
            Assert.Contains("[Main]: ErrorAndCriticalReachEtwAndEventLog: device lost", log);
            Assert.Contains("[Main]: ErrorAndCriticalReachEtwAndEventLog: [80070057]bad", log);
        }

        [Fact]
        public void LowerLevelsReachEtwOnly()
        {
            ETWLogger.LOG_WARNING("w-only");
            ETWLogger.LOG_INFO("i-only");
            ETWLogger.LOG_DEBUG("d-only");

            string[] etw = EtwLines();
            Assert.Contains("3 0x400 LowerLevelsReachEtwOnly: w-only", etw);
            Assert.Contains("4 0x400 LowerLevelsReachEtwOnly: i-only", etw);
            Assert.Contains("5 0x400 LowerLevelsReachEtwOnly: d-only", etw);
            // Checks that no event log file contains "-only" anywhere, so none of the three
            // lower-level messages was written there.
            Assert.DoesNotContain("-only", EventLogText());
        }

        [Fact]
        public void FunctionTraceHelperTracesEnterThenLeave()
        {
            using (new FunctionTraceHelper())
            {
            }

            // Filtering by test name drops lines from other tests in the shared file; the helper
            // must log Enter then Leave, both at debug level 5.
            var lines = EtwLines().Where(l => l.Contains("FunctionTraceHelperTracesEnterThenLeave")).ToArray();
            Assert.Equal(new[]
            {
                "5 0x400 FunctionTraceHelperTracesEnterThenLeave: Enter",
                "5 0x400 FunctionTraceHelperTracesEnterThenLeave: Leave"
            }, lines);
        }
    }
}
