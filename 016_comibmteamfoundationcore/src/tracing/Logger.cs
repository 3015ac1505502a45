using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.preferences;

namespace com.ibm.team.foundation.core.tracing
{
    /// <summary>
    /// The client's log: one trace switch for the whole process, the log file that the trace
    /// output goes to, and the list of files that go with the log when it is collected.
    /// </summary>
    public class Logger
    {
        private static readonly Object lockInstance = new Object();
        private static Logger instance;
        private static readonly List<string> logFilesToZip = new List<string>();

        /// <summary>
        /// Raised when the logs are collected: each handler adds its own files with
        /// <see cref="AddLogFileToZip"/>.
        /// </summary>
        public static event EventHandler<EventArgs> FireContributePaths;

        /// <summary>
        /// Raised when the level of <see cref="LastKnownTraceSwitch"/> changes.
        /// </summary>
        public event EventHandler<EventArgs> LogLevelChanged;

        private Logger()
        {
            Timestamp = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
            LastKnownTraceSwitch = RTCDiagnostic.GlobalTraceLevel;
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ClientEnvironment.CurrentApplicationPreferencesStore.ApplicationDataFolder.Replace('\\', Path.DirectorySeparatorChar));
            FilePath = Path.Combine(Path.Combine(folder, "logs"), "rtc-" + Timestamp + ".log");
        }

        /// <summary>
        /// The one logger of the process.
        /// </summary>
        public static Logger DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new Logger();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The time the logger started, as it appears in the name of the log file.
        /// </summary>
        public string Timestamp { get; private set; }

        /// <summary>
        /// The switch that sets the trace level of every assembly of the client.
        /// </summary>
        public TraceSwitch LastKnownTraceSwitch { get; private set; }

        /// <summary>
        /// The log file of this run.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Adds a file to those that are collected with the log.
        /// </summary>
        public static void AddLogFileToZip(string path)
        {
            lock (logFilesToZip)
            {
                if (!String.IsNullOrEmpty(path) && !logFilesToZip.Contains(path))
                {
                    logFilesToZip.Add(path);
                }
            }
        }
    }
}
