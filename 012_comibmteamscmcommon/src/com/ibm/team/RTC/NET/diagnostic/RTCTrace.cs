/*
 * Writes timestamped trace lines for the executing assembly through System.Diagnostics.Trace. A
 * per-assembly TraceSwitch and the shared Logger's last known switch filter them. The static
 * constructor builds the switch and copies the Logger timestamp once, before any member runs.
 */
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    class RTCTrace
    {
        public static string Timestamp { get; set; }
        static readonly string switchName;
        static readonly AssemblyName assemblyName;
        static readonly TraceSwitch swich;

        internal static TraceLevel AssemblyTraceLevel
        {
            get
            {
                return swich.Level;
            }
            set
            {
                // Changes only this assembly's switch; Msg also consults the Logger's switch.
                swich.Level = value;
            }
        }

        static RTCTrace()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            assemblyName = assembly.GetName();
            // For an assembly named Foo this gives FooTraceLevel, the switch name a .NET
            // configuration file uses to set its level.
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            Timestamp = Logger.DefaultInstance.Timestamp;
        }
        
        /// <summary>
        /// Writes whatever the switch levels are, putting type, message and stack trace on one
        /// line.
        /// </summary>
        internal static void Exception(Exception ex)
        {
            // The category is the local time as month/day/year and 24-hour time, followed by the
            // assembly name.
            string dateStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string category = dateStamp + " " + assemblyName.Name;
            string prefix = String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            Trace.WriteLine(prefix, category);
        }
        
        internal static void Msg(TraceLevel level, string s)
        {
            string dateStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

            string category = dateStamp + " " + assemblyName.Name;
            // A message is written if either switch is at or above its level, or if it is an
            // error. With the own switch at Warning and the Logger's at Off, Info is dropped and
            // Warning is written.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, s, category);
        }

        internal static void Msg(TraceLevel level, object o)
        {
            string dateStamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

            string category = dateStamp + " " + assemblyName.Name;
            // Same filter as the string overload; Trace writes the object's text.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, category);
        }
    }
}
