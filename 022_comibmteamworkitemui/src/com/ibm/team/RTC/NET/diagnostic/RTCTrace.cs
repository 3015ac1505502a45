/*
 * Writes trace output for the executing assembly through System.Diagnostics.Trace, using a
 * TraceSwitch named after the assembly plus TraceLevel and labelling each line with the current
 * time and the assembly name. The static constructor sets up the switch and copies the logger's
 * timestamp before any member is used.
 */
using System.Diagnostics;
using com.ibm.team.foundation.core.tracing;
using System;
using System.Reflection;


namespace com.ibm.team.RTC.NET.diagnostic
{
    internal class RTCTrace
    {
        static readonly string switchName;
        static readonly AssemblyName assemblyName;
        static readonly TraceSwitch swich;

        public static string Timestamp {get; set;}    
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

        #region Constructor
        static RTCTrace()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            assemblyName = myAssembly.GetName();

            switchName = assemblyName.Name + "TraceLevel";
            
            swich = new TraceSwitch(switchName,"The Switch for assemly" + assemblyName.FullName);

            Timestamp = Logger.DefaultInstance.Timestamp;
        }
        #endregion
        /// <summary>
        /// Exceptions are written regardless of either switch level.
        /// </summary>
        internal static void Exception(Exception ex) 
        {
            string current = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string traceMsg = (current + " " + assemblyName.Name);
            string msg = String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            Trace.WriteLine(msg, traceMsg);
        }
        
        internal static void Msg(TraceLevel level, String  s)
        {
            string current = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
			string traceMsg = (current + " " + assemblyName.Name);          
            // A message is written if this assembly's switch or the logger's last known switch is
            // at least the requested level, or if it is an error; for example, with both switches
            // at Warning, an Info message is dropped.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, s, traceMsg);
        }
        internal static void Msg(TraceLevel level, Object o)
        {
            string current = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            string traceMsg = (current + " " + assemblyName.Name);          
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, traceMsg);
        }
    }
}
