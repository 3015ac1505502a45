using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.RTC.NET.diagnostic
{
    /// <summary>
    /// If you have a project that requires trace, you can use this class.
    /// You can easily turn on/off trace at runtime
    /// Also you can trace messages into console,output window or a file(TraceListener)
    /// </summary>
    class RTCTrace
    {
        /// <summary>
        /// Trace Switch for this assembly
        /// </summary>
        static private readonly String switchName;

        /// <summary>
        /// The executing assembly
        /// </summary>
        static private readonly AssemblyName assemblyName;

        /// <summary>
        /// Switch named after the executing assembly plus "TraceLevel", so its level can be set per
        /// assembly from configuration; it starts at the configured level and can be changed at
        /// runtime through AssemblyTraceLevel.
        /// </summary>
        static private readonly TraceSwitch swich;

        /// <summary>
        /// The cached timestamp format
        /// </summary>
        public static string Timestamp { get; set; }

        static RTCTrace()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            assemblyName = assembly.GetName();
            
            //Set the default switch name
            switchName = assemblyName.Name +"TraceLevel";

            //Get switch for this assembly
            swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
            // Copied once when the type is first touched; later changes to the logger's timestamp
            // format are not picked up here.
            Timestamp = Logger.DefaultInstance.Timestamp;
        }

        /// <summary>
        /// Assembly trace level switch
        /// </summary>
        static internal TraceLevel AssemblyTraceLevel
        {
            get { return swich.Level; }
            set { swich.Level = value; }
        }

        /// <summary>
        /// Exception. Trace Level is Error
        /// Use this method to trace exception
        /// e.g  RTCTrace.Exception(ex);
        /// </summary>
        /// <param name="ex">Exception</param>
        static internal void Exception(Exception ex)
        {           
            // Exception will be traced only under Error Trace Level
            String now = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            // Every trace line is prefixed with local time and the short assembly name, e.g.
            // "03/14/2015 09:05:07 MyAddin" for an assembly named MyAddin.
            String prefix = now + " " + RTCTrace.assemblyName.Name;
            String msg = String.Format("Exception {0} occurred; Message: {1}; Stack Trace: {2}",ex.GetType().ToString(), ex.Message, ex.StackTrace);
            // Written unconditionally, so exceptions reach the listeners whatever either switch is
            // set to.
            Trace.WriteLine(msg, prefix);
        }

        /// <summary>
        /// Trace Message
        /// Trace the string with specific trace level
        /// e.g RTCTrace.Msg(TraceLevel.Info, "here");
        /// </summary>
        /// <param name="level"> the trace level(Set to Info,Verbose)</param>
        /// <param name="s"> string to trace</param>
        static internal void Msg(TraceLevel level, string s)
        {
            String now = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String prefix = now + " " + RTCTrace.assemblyName.Name;
            // The message is written if either this assembly's switch or the logger's last known
            // switch allows the level; Error always passes, even with both switches off.
            Trace.WriteLineIf(swich.Level >= level  || 
                              Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level || 
                              level == TraceLevel.Error, s, prefix);
        }


        /// <summary>
        /// Trace Message
        /// Trace the object with specific trace level
        /// e.g RTCTrace.Msg(TraceLevel.Info, "here");
        /// </summary>
        /// <param name="level"> the trace level(Set to Info,Verbose)</param>
        /// <param name="o"> string to trace</param>
        static internal void Msg(TraceLevel level, object o)
        {
            String now = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            String prefix = now + " " + RTCTrace.assemblyName.Name;
            // Same gating as the string overload; the listener formats the object, normally
            // through ToString.
            Trace.WriteLineIf(swich.Level >= level ||
                              Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level ||
                              level == TraceLevel.Error, o, prefix);
        }

    }
}
