/*
 * Writes tagged diagnostic lines to System.Diagnostics.Trace for the executing assembly. The
 * static constructor names a TraceSwitch after the assembly and copies a timestamp from
 * Logger.DefaultInstance before any member is used. Msg filters against that switch and the
 * logger's last known switch. Exception writes with no filter. Both use the local time plus the
 * assembly short name as the trace category.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    internal class RTCTrace
    {
        private static readonly string switchName;
        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;
        public static string Timestamp { get; set; }

        internal static TraceLevel AssemblyTraceLevel
        {
            get { return swich.Level; }
            set { swich.Level = value; }
        }

        static RTCTrace()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            assemblyName = executingAssembly.GetName();
            // An assembly named Foo gets the switch FooTraceLevel, which is the name TraceSwitch
            // uses to look up its level in configuration.
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        internal static void Exception(Exception ex)
        {
            string timeStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string messageTag = timeStamp + " " + assemblyName.Name;
            string errMsg = string.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            Trace.WriteLine(errMsg, messageTag);
        }

        internal static void Msg(TraceLevel level, string s)
        {
            string timeStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string messageTag = timeStamp + " " + assemblyName.Name;

            // The line is written when either switch is at or above the requested level, and Error
            // is always written. With both switches at Warning (2), an Info (3) line is dropped
            // and a Warning line is written.
            Trace.WriteLineIf((int)swich.Level >= (int)level || (int)Logger.DefaultInstance.LastKnownTraceSwitch.Level >= (int)level || level == TraceLevel.Error, s, messageTag);
        }

        internal static void Msg(TraceLevel level, object o)
        {
            string timeStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string messageTag = timeStamp + " " + assemblyName.Name;
            
            Trace.WriteLineIf((int)swich.Level >= (int)level || (int)Logger.DefaultInstance.LastKnownTraceSwitch.Level >= (int)level || level == TraceLevel.Error, o, messageTag);
        }
    }
}
