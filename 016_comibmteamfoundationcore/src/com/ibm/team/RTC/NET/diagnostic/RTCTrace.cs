using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using com.ibm.team.foundation.core.tracing;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.RTC.NET.diagnostic
{
    /// <summary>
    /// The trace handler for the project
    /// </summary>
    internal class RTCTrace
    {
        /// <summary>
        /// The switchname -> read from the assembly name
        /// </summary>
        private static readonly string switchName;
        /// <summary>
        /// The assembly name.
        /// </summary>
        private readonly static System.Reflection.AssemblyName assemblyName;
        /// <summary>
        /// The swich property.
        /// </summary>
        private readonly static TraceSwitch swich;

        /// <summary>
        /// The timestamp to display thz current TRACE/DEBUG
        /// </summary>
        public static string Timestamp { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets the assembly trace level.
        /// </summary>
        /// <value>The assembly trace level.</value>
        internal static TraceLevel AssemblyTraceLevel
        {
            // The switch is named after the assembly plus "TraceLevel", e.g. an assembly named
            // Core reads the switch "CoreTraceLevel"; setting this affects every later message
            // from this assembly.
            get { return swich.Level; }
            set { swich.Level = value; }
        }

        /// <summary>
        /// STATIC - Constructor.
        /// </summary>
        static RTCTrace()
        {
            //get an instance of the current assembly
            System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            //save the name of this project
            assemblyName = thisAssembly.GetName();
            //set the switchName
            switchName = assemblyName.Name + "TraceLevel";
            //set the swich
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            // Taken once when the type is first used; later changes to the logger's timestamp are
            // not seen here.
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        /// <summary>
        /// shows an exception in the trace log
        /// </summary>
        /// <param name="ex">the exception to trace out</param>
        internal static void Exception(Exception ex)
        {
            // Exceptions are written regardless of either switch level; the prefix uses local
            // time.
            String d = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String prefix = d + " " + assemblyName.Name;
            String messageText =
                String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            System.Diagnostics.Trace.WriteLine(messageText, prefix);
        }

        /// <summary>
        /// Sends a string message to the trace.
        /// </summary>
        /// <param name="level">Tracelevel of the message</param>
        /// <param name="s">the string to send</param>
        internal static void Msg(TraceLevel level, String s)
        {
            String d = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String prefix = d + " " + assemblyName.Name;
            // Written if this assembly's switch or the logger's last known switch allows the
            // level; errors are always written. With this switch at Warning and the logger's Off,
            // Info is dropped and Warning is written.
            Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, s, prefix);
        }
        /// <summary>
        /// Sends an object message to the trace.
        /// </summary>
        /// <param name="level">Tracelevel of the message</param>
        /// <param name="o">the object to send</param>
        internal static void Msg(TraceLevel level, Object o)
        {
            String d = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String prefix = d + " " + assemblyName.Name;
            // Same filter as the string overload.
            Trace.WriteLineIf(swich.Level >= level  || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || level == TraceLevel.Error, o, prefix);
        }
    }
}
