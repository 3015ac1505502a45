/*
 * Writes diagnostic trace lines, each tagged with the local time and the executing assembly's
 * short name. The static constructor builds a per-assembly TraceSwitch before any member runs, so
 * Msg and Exception always find the switch and assembly name set. Msg writes a message only when
 * the assembly switch or the shared Logger's last known switch allows its level, or when the level
 * is Error; Exception always writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;

namespace com.ibm.team.RTC.NET.diagnostic

/**
* DESCRIPTION:
*    The RTCTrace class handles writing trace information to the trace output.
*
************************************************************************/
{
    class RTCTrace
    {
        private static readonly string switchName;
        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;

        public static string Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Reads and writes the one static switch, so setting it changes filtering for every later
        /// Msg call in the process.
        /// </summary>
        internal static TraceLevel AssemblyTraceLevel
        {
            get
            {
                return RTCTrace.swich.Level;
            }
            set
            {
                RTCTrace.swich.Level = value;
            }
        }

        static RTCTrace()
        {
            Assembly assemblyNow = Assembly.GetExecutingAssembly();
            RTCTrace.assemblyName = assemblyNow.GetName();
            // For an assembly named "Foo" this gives "FooTraceLevel", the name TraceSwitch uses to
            // find its level in the application configuration.
            RTCTrace.switchName = RTCTrace.assemblyName.Name + "TraceLevel";
            RTCTrace.swich = new TraceSwitch(RTCTrace.switchName, "The Switch for assemly" + RTCTrace.assemblyName.FullName);
            // The starting value is taken from the shared Logger's default instance when the type
            // is first used.
            RTCTrace.Timestamp = com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.Timestamp;
        }

        /// <summary>
        /// Ignores both switches, so exceptions are written at any trace level, with type, message
        /// and stack trace on one line.
        /// </summary>
        internal static void Exception(Exception ex)
        {
            string item = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string catagory = item + " " + RTCTrace.assemblyName.Name;
            string Message = string.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            Trace.WriteLine(Message, catagory);
        }

        internal static void Msg(TraceLevel level, string s)
        {
            string item = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string catagory = item + " " + RTCTrace.assemblyName.Name;
            // TraceLevel orders Off=0, Error=1, Warning=2, Info=3 and Verbose=4, so a higher
            // switch lets more through. For example, an Info message with the assembly switch at
            // Warning (2) and the Logger switch at Verbose (4) is written, since 4 >= 3; an Error
            // message is written even if both switches are Off.
            Trace.WriteLineIf((int)RTCTrace.swich.Level >= (int)level || (int)com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.LastKnownTraceSwitch.Level >= (int)level || level == TraceLevel.Error, s, catagory);
        }

        internal static void Msg(TraceLevel level, object o)
        {
            string item = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string catagory = item + " " + RTCTrace.assemblyName.Name;
            Trace.WriteLineIf((int)RTCTrace.swich.Level >= (int)level || (int)com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.LastKnownTraceSwitch.Level >= (int)level || level == TraceLevel.Error, o, catagory);
        }
    }
}
