using System;
using System.Diagnostics;
using com.ibm.team.foundation.core.tracing;
using System.Reflection;

namespace com.ibm.team.RTC.NET.diagnostic
{
	/// <summary>
	/// Trace helper of this assembly
	/// </summary>
	class RTCTrace
	{
		/// <summary>
		/// The Trace-Switch name - independent of the trace mechanism of the assemblies producing traces.
		/// </summary>
		private static readonly string switchName;

		/// <summary>
		/// The assembly name, added to every emitted trace message.
		/// </summary>
		private static readonly AssemblyName assemblyName;

		/// <summary>
		/// The trace switch of this assembly.
		/// </summary>
		private static readonly TraceSwitch swich;

		/// <summary>
		/// Timestamp of last time when verbose logging was turned on
		/// </summary>
		public static string Timestamp { get; set; }

		/// <summary>
		/// Builds the switch name from the assembly name, for example an assembly called ScmUI is
		/// switched by "ScmUITraceLevel".
		/// </summary>
		static RTCTrace()
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			assemblyName = thisAssembly.GetName();
			switchName = assemblyName.Name + "TraceLevel";
			swich = new TraceSwitch(switchName, "The Switch for assemly" + assemblyName.FullName);
			Timestamp = Logger.DefaultInstance.Timestamp;
		}

		//////////////////////////
		// Trace generation
		//////////////////////////
		/// <summary>
		/// Adds the name of the assembly to any trace-message, that is emitted.
		/// </summary>
		internal static void Msg(TraceLevel level, string s)
		{
			// The timestamp and assembly name go into the category argument, not into the message
			// text.
			string mode = System.DateTime.Now.ToString(("MM/dd/yyyy HH:mm:ss"));
			string msg = mode + " " + assemblyName.Name;
			// A message is written if either this assembly's switch or the logger's last known
			// switch allows the level.
			Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level, s, msg);
		}

		/// <summary>
		/// Adds the name of the assembly to any trace-message, that is emitted.
		/// </summary>
		internal static void Msg(TraceLevel level, object o)
		{
			string mode = System.DateTime.Now.ToString(("MM/dd/yyyy HH:mm:ss"));
			string msg = mode + " " + assemblyName.Name;
			Trace.WriteLineIf(swich.Level >= level || Logger.DefaultInstance.LastKnownTraceSwitch.Level >= level, o, msg);
		}
	}
}
