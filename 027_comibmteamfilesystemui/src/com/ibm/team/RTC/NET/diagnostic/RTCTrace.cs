/*
 * Writes trace messages through System.Diagnostics.Trace, gated by a switch for this assembly and
 * by the shared Logger's last known switch. The static constructor derives the switch from the
 * executing assembly and copies the Logger's timestamp, and both Msg overloads tag each message
 * with the current local time and the assembly name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    class RTCTrace
    {
        private static readonly string switchName;
        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;

        public static string Timestamp { get; set; }

        static RTCTrace()
        {
            Assembly a = Assembly.GetExecutingAssembly();
            assemblyName = a.GetName();
            // The switch name is the assembly's simple name plus "TraceLevel"; for an assembly
            // named Foo, the level is looked up under "FooTraceLevel".
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);

            //set timestamp
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        internal static void Msg(TraceLevel level, string s)
        {
            string timestamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string msgCat = timestamp + " " + assemblyName.Name;

            // The message is written if either switch permits it: an Info message passes when this
            // switch or the Logger's switch is at Info or Verbose.
            Trace.WriteLineIf(swich.Level >= level || !(Logger.DefaultInstance.LastKnownTraceSwitch.Level < level), s, msgCat);
        }

        internal static void Msg(TraceLevel level, Object o)
        {
            string timestamp = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string msgCat = timestamp + " " + assemblyName.Name;

            Trace.WriteLineIf(swich.Level >= level || !(Logger.DefaultInstance.LastKnownTraceSwitch.Level < level), o, msgCat);
        }
    }
}
