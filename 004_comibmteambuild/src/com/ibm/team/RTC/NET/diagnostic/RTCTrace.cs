/*
 * Writes timestamped trace lines for the executing assembly through System.Diagnostics.Trace,
 * gated by a TraceSwitch named after that assembly. The static constructor builds the switch and
 * copies the shared Logger's timestamp. Msg writes only when this switch or the Logger's last
 * known switch allows the level, while Exception writes with no switch check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Reflection;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    class RTCTrace
    {
        static readonly string switchName = null;
        static readonly AssemblyName assemblyName = null;
        static readonly TraceSwitch swich = null;

        public static string Timestamp { get; set; }

        internal static TraceLevel AssemblyTraceLevel
        {
            get
            {
                return swich.Level;
            }
            set
            {
                swich.Level = value;
            }
        }

        static RTCTrace()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            assemblyName = thisAssembly.GetName();
            // An assembly named Foo gets the switch name FooTraceLevel.
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);

            Timestamp = Logger.DefaultInstance.Timestamp;
         }

        internal static void Exception(Exception ex)
        {
            string localtime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string category = localtime + " " + assemblyName.Name;
            string msg = string.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(),
                         ex.Message, ex.StackTrace);
            // No level check here, so every reported exception is written.
            Trace.WriteLine(msg, category);
        }

        internal static void Msg(TraceLevel level, string s)
        {
            string localtime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string category = localtime + " " + assemblyName.Name;
            // Error messages pass even when both switches are Off. Otherwise either switch
            // suffices: a switch at Info lets Warning through but not Verbose.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error , s, category);
        }

        internal static void Msg(TraceLevel level, object o)
        {
            string localtime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string category = localtime + " " + assemblyName.Name;
            // Same gate as the string overload; the object goes to Trace.WriteLineIf unformatted.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, category);
        }
    }
}
