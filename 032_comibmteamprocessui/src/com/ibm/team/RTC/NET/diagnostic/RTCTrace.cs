/*
 * Writes timestamped trace lines for the executing assembly, gated by two trace switches. The
 * static constructor builds this assembly's own switch once, before first use. Each Msg overload
 * then writes its message when either this switch or the shared Logger's last known switch allows
 * the requested level.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace com.ibm.team.RTC.NET.diagnostic
{
    class RTCTrace
    {
        private static readonly String switchName;
        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;
        public static String Timestamp { get; set; }
        static RTCTrace()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            assemblyName = assembly.GetName();
            // The configured switch name is the assembly's simple name followed by "TraceLevel",
            // so each assembly gets its own level setting.
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            Timestamp = com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.Timestamp;
        }
        internal static void Msg(TraceLevel level, String s)
        {
            String time = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String category = time + " " + assemblyName.Name;

            // A message is written if either switch is verbose enough, so raising the level on
            // either one enables output. Example: with this switch at Warning and the shared one
            // at Verbose, an Info message is still written.
            Trace.WriteLineIf(
                (swich.Level >= level) ||
                !(com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.LastKnownTraceSwitch.Level < level),
                s, category);
        }
        internal static void Msg(TraceLevel level, Object o)
        {
            String time = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String category = time + " " + assemblyName.Name;

            Trace.WriteLineIf(
                (swich.Level >= level) ||
                !(com.ibm.team.foundation.core.tracing.Logger.DefaultInstance.LastKnownTraceSwitch.Level < level), o, category);
        }
    }
}
