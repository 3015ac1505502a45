/*
 * Writes timestamped diagnostic lines to System.Diagnostics.Trace, each prefixed with the date and
 * the executing assembly's simple name. The static constructor builds a TraceSwitch named after
 * that assembly before any member runs. The Msg overloads check that switch together with the
 * shared Logger's last known switch, while Exception writes without checking any level.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic {
    //for easy debug message generation
    class RTCTrace {
	
        private static readonly string switchName;
        private static readonly AssemblyName assemblyName;
        /// <summary>
        /// Its level is read and set through AssemblyTraceLevel, so callers can raise or lower this
        /// assembly's verbosity at run time.
        /// </summary>
        private static readonly TraceSwitch swich;
        public static string Timestamp { get; set; }
		
		
        internal static TraceLevel AssemblyTraceLevel {
            get {
				return swich.Level;
			}
            set {
				swich.Level = value;
			}
        }
		
        static RTCTrace() {
            Assembly assembly = Assembly.GetExecutingAssembly();
            assemblyName = assembly.GetName();
            // For an assembly named Foo the switch name is FooTraceLevel, so its configured value
            // comes from the entry with that name.
            switchName = assemblyName.Name + "TraceLevel";
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            Timestamp = Logger.DefaultInstance.Timestamp;
        }
		
        internal static void Exception(Exception ex){
            string curr = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string pre = curr + " " + assemblyName.Name;
            string msg = String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            Trace.WriteLine(msg, pre);
        }

        internal static void Msg(TraceLevel level, string s) {
            string curr = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string pre = curr + " " + assemblyName.Name;
            // A message is written if either switch is at least as verbose as its level, and
            // errors are always written; for example, with this switch at Warning, an Info message
            // is written only when the Logger's switch is Info or Verbose.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, s, pre);
        }

        internal static void Msg(TraceLevel level, object o) {
            string curr = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string pre = curr + " " + assemblyName.Name;
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, pre);
        }

    }
}
