/*
 * Writes trace messages for this assembly, gated by the assembly's own TraceSwitch or by the
 * shared logger's last known switch, with a category of local time plus assembly name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
  
    class RTCTrace
    {
        public RTCTrace()
        {      

        }
       
        private static readonly String switchName;
        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;

        /// <summary>
        /// The switch name is the assembly name followed by "TraceLevel". Timestamp is copied from
        /// the logger once, when the type is first used.
        /// </summary>
        static RTCTrace()
        {
            Assembly a = Assembly.GetExecutingAssembly();
            assemblyName = a.GetName();

            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        public static String Timestamp { get; set; }

        internal static void Msg (TraceLevel level, String s)
        {
            String now = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

            String name = now + " " + assemblyName.Name;
            // A message is written if either switch allows it. Example: a Warning with this switch
            // Off but the logger's switch at Verbose is still written.
            Trace.WriteLineIf(((swich.Level >= level) || !(Logger.DefaultInstance.LastKnownTraceSwitch.Level < level)), s, name);
        }

        internal static void Msg(TraceLevel level, Object o) 
        {
            String now = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

            String name = now + " " + assemblyName.Name;
            Trace.WriteLineIf(((swich.Level >= level) || !(Logger.DefaultInstance.LastKnownTraceSwitch.Level < level)), o, name);
        }
    }
}
