/*
 * Writes time-stamped trace lines through System.Diagnostics.Trace, filtered by a per-assembly
 * TraceSwitch and by the shared Logger's last known switch. The static constructor builds the
 * switch and copies the Logger timestamp before any member runs.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace com.ibm.team.RTC.NET.diagnostic
{
    internal class RTCTrace
    {
        private static readonly string switchName;
        private static readonly AssemblyName assemblyName;
        /// <summary>
        /// Named after the assembly plus "TraceLevel"; for example, an assembly named Foo reads the
        /// setting FooTraceLevel. AssemblyTraceLevel changes its level at runtime.
        /// </summary>
        private static readonly TraceSwitch swich;


        public static String Timestamp { get; set; }

        internal static TraceLevel AssemblyTraceLevel
        {
            get { return RTCTrace.swich.Level; }
            set { RTCTrace.swich.Level = value; }
        }
        static RTCTrace()
        {
            Assembly me = Assembly.GetExecutingAssembly();
            assemblyName = me.GetName();
            switchName = assemblyName.Name + "TraceLevel";
            RTCTrace.swich = new TraceSwitch(switchName,
              "The Switch for assemly" + assemblyName.FullName);
            Timestamp = com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.Timestamp;

       }
        /// <summary>
        /// Writes with no level check, so every exception is traced, under the category "date time
        /// assemblyName".
        /// </summary>
        internal static void Exception(Exception ex)
        {
            String dt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String dtAssy = dt + " " + assemblyName.Name;
            String s = String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}",
                ex.GetType().ToString(),
                ex.Message, ex.StackTrace);
            Trace.WriteLine(s, dtAssy);
        }
        internal static void Msg(TraceLevel level, String s)
        {
            String dt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String dtAssy = dt + " " + assemblyName.Name;
            // Writes the line when either switch is at or above the requested level, and writes
            // Error messages always. For example, with this switch at Warning and the Logger's
            // switch at Off, an Info message is dropped but an Error message is kept.
            Trace.WriteLineIf(RTCTrace.swich.Level >= level || 
                com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level ||
                level == TraceLevel.Error, 
                s, dtAssy);
        }
        internal static void Msg(TraceLevel level, Object o)
        {
            String dt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String dtAssy = dt + " " + assemblyName.Name;
            // Uses the same filter as the string overload; Trace writes the object's ToString
            // text.
            Trace.WriteLineIf(RTCTrace.swich.Level >= level ||
                com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level ||
                level == TraceLevel.Error, 
                o, dtAssy);
        }

    }
}
