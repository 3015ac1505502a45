/*
 * Writes timestamped trace lines for this assembly, filtered by a TraceSwitch named after the
 * assembly or by the shared logger's last known switch. The static constructor builds the switch
 * once (for example, assembly Foo gets a switch named FooTraceLevel), and both Msg overloads read
 * it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    class RTCTrace 
    {
        // support for user setting trace level
        static readonly string switchName;
        static readonly AssemblyName assemblyName;
        static readonly TraceSwitch swich;
        public static string Timestamp { get; set; }

        static RTCTrace()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            assemblyName = assembly.GetName();
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        internal static void Msg(System.Diagnostics.TraceLevel level, string s)
        {
            String now = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string traceString = now + " " + assemblyName.Name;
            // A line is written when either switch is at or above the requested level. With
            // Error=1 and Info=3, a switch at Info passes Msg(Error, ...), but one at Error drops
            // Msg(Info, ...). The category is the month/day/year 24-hour time plus the assembly
            // name.
            Trace.WriteLineIf(swich.Level >= level || !(Logger.DefaultInstance.LastKnownTraceSwitch.Level < level), s, traceString);
        }

        internal static void Msg(System.Diagnostics.TraceLevel level, object o)
        {
            String now = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string traceString = now + " " + assemblyName.Name;
            Trace.WriteLineIf(swich.Level >= level || !(Logger.DefaultInstance.LastKnownTraceSwitch.Level < level), o, traceString);
        }
    }
}
