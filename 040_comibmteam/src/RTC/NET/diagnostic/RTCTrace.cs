/*
 * Writes trace messages prefixed with the current time and the executing assembly's name. The
 * static constructor builds a switch named after the assembly plus "TraceLevel" and copies the
 * logger's timestamp once. Both Msg overloads then use that shared state. A message is written
 * when the assembly's switch or the logger's last known switch allows its level.
 */
using System;
using System.Reflection;

namespace com.ibm.team.RTC.NET.diagnostic {

    using System.Diagnostics;
using com.ibm.team.foundation.core.tracing;

    internal class RTCTrace {
        private static readonly string switchName;
        private static readonly AssemblyName assemblyName;
        private static readonly TraceSwitch swich;
        private static String pvt_timestamp;

        public static String Timestamp {
            get {
                return pvt_timestamp;
            }

            set {
                pvt_timestamp = value;
            }
        }

        #region Constructors
        static RTCTrace() {
            // Get the executing assembly
            Assembly assembly = Assembly.GetExecutingAssembly();

            // Get the name of the assembly
            assemblyName = assembly.GetName();

            // Derive the name of the trace switch
            switchName = assemblyName.Name + @"TraceLevel";

            // Get the switch object
            swich = new TraceSwitch(switchName, @"The Switch for assemly"+assemblyName.FullName);

            // Copied once at type initialisation, so later changes to the logger's timestamp show
            // here only if Timestamp is set again.
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        #endregion //Constructors

        #region static methods
        internal static void Msg(TraceLevel level, string s) {
            string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string prefix = strDate + " " + assemblyName.Name;
            // Error messages pass this test whatever either switch says. For example, with this
            // switch at Warning and the logger's at Verbose, an Info message is still written. The
            // prefix goes in as the category argument.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, s, prefix);
        }

		 internal static void Msg(TraceLevel level, object o) {
            string strDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string prefix = strDate + " " + assemblyName.Name;
            // Same test as the string overload; only the message type differs.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, prefix);
        }

        #endregion
  }
}
