/*
 * Writes diagnostic lines through System.Diagnostics.Trace, each tagged with a category made of
 * the local time and the executing assembly's short name. The static constructor builds a
 * TraceSwitch named after the assembly. Msg checks that switch and the shared logger's last known
 * switch before writing, while Exception always writes.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    class RTCTrace
    {
        /// <summary>
        /// Set from the shared logger's Timestamp during static initialisation; any caller can
        /// overwrite it later.
        /// </summary>
        public static String Timestamp { get; set; }

        private static readonly String switchName;

        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;

        internal static TraceLevel AssemblyTraceLevel
        {
            get { return swich.Level; }
            set { swich.Level = value; }
        }

        static RTCTrace()
        {
            Assembly me = Assembly.GetExecutingAssembly();
            assemblyName = me.GetName();

            // For an assembly named Foo the switch is called FooTraceLevel, so its level can be
            // set under that name in the application's trace switch configuration.
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        internal static void Exception(Exception ex)
        {
            String dateString = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String category =  dateString + " " + assemblyName.Name;

            String str = String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}",
                ex.GetType().ToString(), ex.Message, ex.StackTrace);

            Trace.WriteLine(str, category);    
        }

        internal static void Msg(TraceLevel level,  string s)
        {
            String dateString = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");            
            String category = dateString + " " + assemblyName.Name;
            
            // Writes when either switch is at or above the requested level, and Error messages
            // always pass. Example: with both switches at Warning, a Verbose message is dropped
            // and a Warning message is written.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error,  s, category);            
        }

        internal static void Msg(TraceLevel level, object o)
        {            
            String dateString = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String category = dateString + " " + assemblyName.Name;

            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, category);
        }
    }
}
