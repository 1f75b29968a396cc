using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace BRALAZO
{
    /// <summary>
    /// Fentetia Access BRALAZO3 ETW trace emitter
    /// 
    /// This class is used to define a ETW based trace emitter which logs trace messages
    /// to the system.
    /// </summary>
    class ETWLogger
    {
        /// <summary>
        /// Registration handle assigned by calling EventRegister function.
        /// </summary>
        private long m_registrationHandle;

        /// <summary>
        /// ETW trace levels, refer to MSDN website: http://msdn.microsoft.com/en-us/library/dn313900.aspx
        /// </summary>
        const byte TRACE_LEVEL_NONE = 0;       // Tracing is not on
        /// <summary>
        /// Lower numbers are more severe. A session enabled at a given level receives that level
        /// and every level below it.
        /// </summary>
        const byte TRACE_LEVEL_CRITICAL = 1;   // Abnormal exit or termination
        const byte TRACE_LEVEL_ERROR = 2;      // Severe errors that need logging
        const byte TRACE_LEVEL_WARNING = 3;    // Warnings such as allocation failure
        const byte TRACE_LEVEL_INFORMATION = 4; // Includes non-error cases(e.g.,Entry-Exit)
        const byte TRACE_LEVEL_VERBOSE = 5;    // Detailed traces from intermediate steps

        /// <summary>
        /// ETW trace keyword
        /// </summary>
        const UInt64 KEYWORD = 0x400;

        /// <summary>
        /// BRALAZO3 Windows Event log resource name
        /// </summary>
        const string EVENT_SOURCE_NAME = "Fentetia BRALAZO3";

        /// <summary>
        /// Windows Event emitter for critical and error ETW trace logs
        /// </summary>
        EventLog m_windowsEventLogger;

        /// <summary>
        /// Register an ETW event provider with the system.
        /// </summary>
        /// <param name="providerId">Reference to provider CLSID.</param>
        /// <param name="enableCallback">IntPtr pointer to callback</param>
        /// <param name="callbackContext">IntPtr pointer to context</param>
        /// <param name="registrationHandle">Registry handler</param>
        /// <returns>Return value from Windows API call, check MSDN for error details.</returns>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa363749(v=vs.85).aspx"/>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        static extern uint EventRegister(
            [In] ref Guid providerId,
            [In] IntPtr enableCallback,
            [In] IntPtr callbackContext,
            [Out][In] ref long registrationHandle
            );

        /// <summary>
        /// Unregister a provider from the system.
        /// </summary>
        /// <param name="registrationHandle">Registry handler</param>
        /// <returns>Return value from Windows API call, check MSDN for error details.</returns>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa363649(v=vs.85).aspx"/>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        static extern uint EventUnregister(
            [In] long registrationHandle
            );

        /// <summary>
        /// Write a trace log string to an event tracing log file.
        /// </summary>
        /// <param name="registrationHandle">Registry handler</param>
        /// <param name="level">Log Trace level</param>
        /// <param name="keywords">Log keywords</param>
        /// <param name="message">Trace log message</param>
        /// <returns>Return value from Windows API call, check MSDN for error details.</returns>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa363755(v=vs.85).aspx"/>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        static extern uint EventWriteString(
            [In] long registrationHandle,
            [In] byte level,
            [In] UInt64 keywords,
            [In] string message
            );

        /// <summary>
        /// Prevent construction
        /// </summary>
        ETWLogger()
        {
            // Register to the list of ETW event providers.
            EventRegister(ref API_DLL_PROVIDER_GUID, IntPtr.Zero, IntPtr.Zero, ref m_registrationHandle);

            // Delete first if it exist and recreate
            if (EventLog.SourceExists(EVENT_SOURCE_NAME))
            {
                // The source is removed so the logger starts without an existing registration.
                // Setting Source below does not recreate it; the first WriteEntry registers it
                // under the "Application" log.
                EventLog.DeleteEventSource(EVENT_SOURCE_NAME);
            }

            // Create a windows event logger
            m_windowsEventLogger = new EventLog();
            m_windowsEventLogger.Source = EVENT_SOURCE_NAME;
            // The source is tied to the "Application" log, so critical and error entries land
            // there under EVENT_SOURCE_NAME.
            m_windowsEventLogger.Log = "Application";
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ETWLogger()
        {
            // The handle is released only when registration produced one. A zero handle means
            // there is nothing to unregister.
            if (m_registrationHandle != 0)
            {
                EventUnregister(m_registrationHandle);
            }

            // The finalizer also removes the event source, so the registration exists only while
            // this logger lives or until the next write recreates it.
            if (EventLog.SourceExists(EVENT_SOURCE_NAME))
            {
                EventLog.DeleteEventSource(EVENT_SOURCE_NAME);
            }
        }

        /// <summary>
        /// GUID of the API DLL event provider.
        /// </summary>
        Guid API_DLL_PROVIDER_GUID = new Guid(0x51DCC8DE, 0xD46A, 0x4104, 0x9E, 0xE0, 0x4E, 0xF9, 0x60, 0xEC, 0xD5, 0x54);
        /// <summary>
        /// Created during static initialization, so ETW registration and event source setup run
        /// before the first LOG_* call. API_DLL_PROVIDER_GUID and m_logModuleMapping are instance
        /// fields, so their initializers run before the constructor body uses them.
        /// </summary>
        static ETWLogger s_logger = new ETWLogger();

        /// <summary>
        /// Mapping relationship between keyword and module name.
        /// </summary>
        Dictionary<UInt64, string> m_logModuleMapping = new Dictionary<ulong, string>()
        {
            // APO COM modules should be starts with 0x000000FF.
            { 0x000000FF,   "APO"        },             // APO parent module.
            { 0x00000001,   "SFX"        },             // APO SFX module.
            { 0x00000002,   "SFX_GAME"   },             // APO SFX GAME module.
            { 0x00000004,   "EFX"        },             // APO EFX module.
            { 0x00000008,   "EFX_GAME"   },             // APO EFX GAME module.
            { 0x00000010,   "EFX_120"    },             // APO EFX module.
            // API modules should be starts from 0x0000FF00.
            { 0x0000FF00,   "API"        },             // API parent module.
            { 0x00000100,   "CaptureStream" },          // Capture stream module.
            { 0x00000200,   "RPCServer"  },             // API RPC for cross session module.
            { 0x00000400,   "Main"       },             // API main parent module.
            { 0x00000800,   "TuningParser" },           // API tuningParser module.
            { 0x00001000,   "DSPVLLDP"   },             // API DSPVL and DSP detector module.
            { 0x00F00000,   "SoundRadar" },             // Broadcast modules should be starts from 0x00F00000.
            { 0x00010000,   "DSRHost"    },             // SoundRadar DSR host.
            { 0x00020000,   "HookLauncher" },           // SoundRadar hook launcher.
            { 0x00040000,   "HookManager" },            // Hook manager modules which will be inherited by all hook modules.
            { 0x00080000,   "DX9"        },             // DX9 hook module.
            { 0x00100000,   "DX10"       },             // DX10 hook module.
            { 0x00200000,   "DX11"       },             // DX11 hook module.
            { 0x00400000,   "DX12"       }              // DX12 hook module.
        };

        /// <summary>
        /// Trace critical message
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_CRITICAL(string message, [CallerMemberName] string memberName = "")
        {
            // memberName is filled in by the compiler at the call site. An explicit argument
            // overrides it, which is how FunctionTraceHelper logs under the traced method's name
            // instead of its own.
            s_logger.WriteLog(TRACE_LEVEL_CRITICAL, KEYWORD, memberName, message);
        }

        /// <summary>
        /// Trace critical exception
        /// </summary>
        /// <param name="ex">The exception to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_CRITICAL(Exception ex, [CallerMemberName] string memberName = "")
        {
            // HResult is shown as 8 hex digits in uppercase. For example, HResult -2147024809
            // prints as "[80070057]", followed directly by the exception message.
            s_logger.WriteLog(TRACE_LEVEL_CRITICAL, KEYWORD, memberName, string.Format("[{0:X8}]{1}",ex.HResult, ex.Message));
        }

        /// <summary>
        /// Trace error message
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_ERROR(string message, [CallerMemberName] string memberName = "")
        {
            s_logger.WriteLog(TRACE_LEVEL_ERROR, KEYWORD, memberName, message);
        }

        /// <summary>
        /// Trace error exception
        /// </summary>
        /// <param name="ex">The exception to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_ERROR(Exception ex, [CallerMemberName] string memberName = "")
        {
            // Same "[HHHHHHHH]message" layout as the critical exception overload, at error level.
            s_logger.WriteLog(TRACE_LEVEL_ERROR, KEYWORD, memberName, string.Format("[{0:X8}]{1}", ex.HResult, ex.Message));
        }

        /// <summary>
        /// Trace warning message
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_WARNING(string message, [CallerMemberName] string memberName = "")
        {
            s_logger.WriteLog(TRACE_LEVEL_WARNING, KEYWORD, memberName, message);
        }

        /// <summary>
        /// Trace information message
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_INFO(string message, [CallerMemberName] string memberName = "")
        {
            s_logger.WriteLog(TRACE_LEVEL_INFORMATION, KEYWORD, memberName, message);
        }

        /// <summary>
        /// Trace debug message
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        /// <param name="memberName">The function name will be logged automatically.</param>
        public static void LOG_DEBUG(string message, [CallerMemberName] string memberName = "")
        {
            // Debug messages use the verbose level 5, the least severe, so they appear only when a
            // session enables full verbosity.
            s_logger.WriteLog(TRACE_LEVEL_VERBOSE, KEYWORD, memberName, message);
        }

        /// <summary>
        /// Trace message
        /// </summary>
        /// <param name="traceLevel">TraceLevel of the log</param>
        /// <param name="keyword">Keyword used as PID to separate logs from different modules</param>
        /// <param name="prefix">Method name which indicates where ETW logging is triggered.</param>
        /// <param name="message">Trace message want to be logged.</param>
        void WriteLog(byte traceLevel, UInt64 keyword, string prefix, string message)
        {
            // m_registrationHandle is left at 0 when EventRegister does not fill the handle. In
            // that case nothing is written, not even to the Windows event log, because that write
            // is nested inside this check.
            if (m_registrationHandle != 0)
            {
                // The caller's member name is prefixed, e.g. prefix "Open" and message "failed"
                // give "Open: failed". The Windows event log entry then wraps this as "[Main]:
                // Open: failed".
                string sendMessage = string.Format("{0}: {1}", prefix, message);

                // Write ETW trace log.
                EventWriteString(m_registrationHandle, traceLevel, keyword, sendMessage);

                // Write windows event log
                if (m_windowsEventLogger != null)
                {
                    // Only levels 1 and 2 reach the Windows event log. Warning, information and
                    // verbose messages go to ETW alone.
                    if ((traceLevel == TRACE_LEVEL_CRITICAL) || (traceLevel == TRACE_LEVEL_ERROR))
                    {
                        // Every LOG_* method passes KEYWORD (0x400), so this lookup always
                        // resolves to "Main". A keyword missing from m_logModuleMapping would
                        // throw KeyNotFoundException here, after the ETW write has already gone
                        // out.
                        string combinedMsg = string.Format("[{0}]: {1}", m_logModuleMapping[keyword], sendMessage);

                        // Critical and error entries are both written with the Error entry type.
                        m_windowsEventLogger.WriteEntry(combinedMsg, EventLogEntryType.Error);
                    }
                }
            }
        }
    } // class ETWLogger

    /// <summary>
    /// The helper class to log in function entry/exit
    /// </summary>
    public class FunctionTraceHelper : IDisposable
    {
        private string m_methodName;

        /// <summary>
        /// The constructor to log function entry
        /// </summary>
        /// <param name="memberName">The function name</param>
        public FunctionTraceHelper([CallerMemberName] string memberName = "")
        {
            // The name is captured at construction so that Dispose, which runs in a different
            // member, still reports the traced method. Used with "using", "Enter" and "Leave" then
            // bracket the method body, including exits by exception.
            m_methodName = memberName;
            ETWLogger.LOG_DEBUG("Enter", m_methodName);
        }
        
        /// <summary>
        /// The special Dispose() function to log function exit.
        /// </summary>
        public void Dispose()
        {
            // The exit is logged once per Dispose call. Calling Dispose twice writes a second
            // "Leave".
            ETWLogger.LOG_DEBUG("Leave", m_methodName);
        }
    }

    /// <summary>
    /// Property Key
    /// </summary>
    public struct PropertyKey
    {
        /// <summary>
        /// Guid part of key
        /// </summary>
        public Guid fmtid;

        /// <summary>
        /// Number part of key
        /// </summary>
        public Int32 pid;

        /// <summary>
        /// Convert to string
        /// </summary>
        public override string ToString()
        {
            // "B" formats the Guid in braces. The result looks like
            // "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx},5" for pid 5.
            return fmtid.ToString("B") + "," + pid;
        }
    };
} // namespace BRALAZO
