/*
 * Starts and stops an scm.exe daemon process for one sandbox and keeps the connection info (key
 * and port) that the daemon reports. InternalStart first asks
 * FilesystemDaemonController.DefaultInstance whether the sandbox already has an active
 * notification channel. It then asks DaemonUtils for metadata of a daemon already running there.
 * Only if both checks find nothing does it build a command line, launch the process, and poll the
 * redirected output until FSDaemonConnectionInfo can be parsed from it. A successful start stores
 * ConnectionInfo and opens a notification channel keyed by the sandbox path; Stop sends the stop
 * command only while it still holds a process handle, then closes that channel. When the
 * DEBUG_DAEMON variable is set to TRUE, JVM debug arguments with a random port are added, and a
 * log path is offered to the logger's zip.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.service.resources;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.client;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.tracing;

namespace com.ibm.team.filesystem.service.fsdaemon
{
    /**
     * 
     * A class to abstract the SCM commands to start, stop and access info about a daemon      
     * This class centralize all the command needed to interact with a daemon instance
     * The class maintain a single instance of a daemon.      
     */
    class FilesystemDaemon
    {
        /// <summary>
        /// Start templates: {0} is the language code passed with -nl and {1} is the sandbox path.
        /// The root-folder variant leaves the path unquoted, and the NO_CFA variant takes no path.
        /// Every variant passes the same -c and -i options.
        /// </summary>
        private const String COMMAND_START_WITH_NL             = "-nl {0} daemon start \"{1}\" -c 120000 -i 1000";            
        private const String COMMAND_START_ROOT_FOLDER_WITH_NL = "-nl {0} daemon start {1} -c 120000 -i 1000";      
        private const String COMMAND_START_WITH_NL_NO_CFA      = "-nl {0} daemon start -c 120000 -i 1000";    
    
        /// <summary>
        /// The same templates without -nl, used when the language provider returns null or an empty
        /// string; here {0} is the sandbox path.
        /// </summary>
        private const String COMMAND_START                     = "daemon start \"{0}\" -c 120000 -i 1000";            
        private const String COMMAND_START_ROOT_FOLDER         = "daemon start {0} -c 120000 -i 1000";      
        private const String COMMAND_START_NO_CFA              = "daemon start -c 120000 -i 1000";    

        /// <summary>
        /// Stop command template; {0} is the sandbox path, always quoted.
        /// </summary>
        private const String COMMAND_STOP                      = "daemon stop \"{0}\"";    
    
        /// <summary>
        /// Sandbox path this instance manages, or FileSystemConstants.NO_CFA. It is also the key
        /// passed to every FilesystemDaemonController channel call.
        /// </summary>
        String localFileArea;
        /// <summary>
        /// Unquoted debug log path, set only when debugging is enabled; Logger_FireContributePaths
        /// uses it to add the file to the log zip.
        /// </summary>
        String LogPath { get; set; }

        /// <summary>
        /// Resolved once in the constructor; GetSCMExePath throws when the executable is missing,
        /// so no instance exists without a valid path.
        /// </summary>
        private readonly String scmPath;
        /// <summary>
        /// Folder under the user's ApplicationData directory where the debug log file is created.
        /// </summary>
        private readonly String APP_DIR = EnvironmentUtil.GetRelativeApplicationDirectory();
        /// <summary>
        /// Handle of a process this instance launched and owns. It is null before a start, after
        /// Stop, and when the daemon was found already running rather than owned. Stop sends the
        /// stop command only while this is non-null.
        /// </summary>
        private Process daemonProcess;
        /// <summary>
        /// Combined with the third-party folder location in GetSCMExePath.
        /// </summary>
        private const String RELATIVE_SCM_PATH = "scmtools\\eclipse\\scm.exe";
    
        private const String RELATIVE_LOCK_FILE_PATH = ".jazz5\\.descriptors.dat";

        /// <summary>
        /// Set to true only when connection info was parsed from the launched process's standard
        /// output. When it ends false, the process handle is dropped so that Stop leaves that
        /// daemon running.
        /// </summary>
        private bool ownDaemon = false;
        /// <summary>
        /// Set from the DEBUG_DAEMON environment variable in SetupDaemonDebugging; it gates the
        /// debug arguments and the log zip contribution.
        /// </summary>
        private bool debugDaemon = false;

        /// <summary>
        /// Stays at 7777 unless debug setup replaces it with a random port.
        /// </summary>
        private int debugPort = 7777;

        /// <summary>
        /// Once debugging is set up, this holds the path wrapped in double quotes, while LogPath
        /// keeps the unquoted form.
        /// </summary>
        private String logFilePath = String.Empty; // the extensionless fully qualified path i.e. c:/documents and settings/user name/.team-server/daemonLog-12094329084743

        /// <summary>
        /// The java arg to enable remote debugging on the new daemon instance
        /// </summary>
        private String debugArgs = " -vmargs -Xrunjdwp:transport=dt_socket,server=y,suspend=n,address={0}";

        /// <summary>
        /// Resolves scm.exe first, so a missing executable throws before the instance subscribes to
        /// Logger.FireContributePaths.
        /// </summary>
        internal FilesystemDaemon(String sandbox)
        {
            scmPath = GetSCMExePath();
            localFileArea = sandbox;
            SetupDaemonDebugging();
            Logger.FireContributePaths += new EventHandler<EventArgs>(Logger_FireContributePaths);
        }

        /// <summary>
        /// Contributes the log only when debugging is on, a path was generated, and the file
        /// exists; otherwise nothing is added.
        /// </summary>
        void Logger_FireContributePaths(object sender, EventArgs e)
        {
            if (debugDaemon && !String.IsNullOrEmpty(LogPath) && File.Exists(LogPath))
            {
                Logger.AddLogFileToZip(LogPath);
            }
        }

        /// <summary>
        /// Evaluates conditions for daemon debugging being enabled and if enabled determines the debug daemon arguments,
        /// creates the log file and generates a random port within the valid range
        /// </summary>
        private void SetupDaemonDebugging()
        {
            // use env variable to determine debugging status, thisis used for external debugging both remote and local
            try
            {

                // Only the value TRUE, in any letter case, enables debugging; a missing variable
                // or any other value leaves it false.
                String debugVar = Environment.GetEnvironmentVariable("DEBUG_DAEMON");
             
                if (String.Equals(debugVar, "TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    debugDaemon = true;
                }
            }
            catch (Exception e)
            {
                // Failing to read the variable is only traced, and debugging stays off.
                RTCTrace.Msg(TraceLevel.Info, "Exception getting environment variable DEBUG_DAEMON " + e);
            }

            // if daemon debug has been enabled
            try
            {
                if (debugDaemon)
                {
                    // generate the log file name
                    String directory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // The log directory is ApplicationData combined with APP_DIR, and it is
                    // created if absent.
                    String teamServerDirectory = Path.Combine(directory, APP_DIR);

                    if (!Directory.Exists(teamServerDirectory))
                    {
                        Directory.CreateDirectory(teamServerDirectory);
                    }

                    // The trace timestamp makes the name unique per run, giving a name of the form
                    // daemonLog-<timestamp>.txt.
                    String logFileName      = String.Format("daemonLog-{0}.txt", RTCTrace.Timestamp);
                    
                    logFilePath     = Path.Combine(teamServerDirectory, logFileName);

                    // LogPath keeps the unquoted form because File.Exists is later called with it;
                    // the quotes are added only to logFilePath.
                    LogPath = logFilePath;
                    
                    logFilePath     = "\"" + logFilePath + "\"";

                    // assign the daemon debug port
                    debugPort   = random.Next(RANDOM_SEED_MIN, RANDOM_SEED_MAX);
                }
            }
            catch (Exception e)
            {
                // If anything above throws, debugDaemon stays true and debugPort keeps 7777 or its
                // earlier value.
                RTCTrace.Msg(TraceLevel.Info, "Exception generating random debug port " + e);
            }
        }

        /// <summary>
        /// Set by Start and cleared by Stop; it stays null until a start succeeds.
        /// </summary>
        internal FSDaemonConnectionInfo ConnectionInfo { get; private set; }

        /// <summary>
        /// Starts the daemon on the file area. Throws an exception if the file area is already attached or the process cannot be started
        /// </summary>
        /// <param name="monitor"></param>
        internal void Start(IProgressMonitor monitor)
        {
            // If InternalStart throws, ConnectionInfo keeps whatever value it had before.
            ConnectionInfo = InternalStart(monitor);
        }

        private FSDaemonConnectionInfo InternalStart(IProgressMonitor monitor)
        {
            // Declares 11 units of work: one is reported after the process starts and one on each
            // polling pass.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemServiceResources.FilesystemDaemon_operation_start,
                                                    11);
            try
            {
                if (debugDaemon)
                {
                    // Formats debugArgs in place. A later start on the same instance finds no {0}
                    // left, so String.Format returns the string unchanged.
                    debugArgs   = String.Format(debugArgs, debugPort);
                }

                // Returns the stored ConnectionInfo (or, for an instance that stored none, that of
                // the daemon the sandbox's channel is open to), without starting a process.
                if (IsAttachedToARunningDaemon())
                {
                    RTCTrace.Msg(TraceLevel.Warning, "FileSystemDaemon: using an already running daemon");
                    return ConnectionInfo ?? FilesystemDaemonController.DefaultInstance.GetConnectionInfo(localFileArea);
                }

                string command;
                // A null or empty language selects the templates without -nl.
                string lang = ClientEnvironment.CurrentLanguageProvider.GetLanguage();

                string localSandbox = localFileArea;
                // NO_CFA is a sentinel: the daemon is started with no sandbox path, and no check
                // is made for existing daemon metadata.
                if (FileSystemConstants.NO_CFA.Equals(localSandbox))
                { // special non CFA fallback case - late shutdown atexit handling
                    // start a daemon with no relative tie to one CFA
                    if (!String.IsNullOrEmpty(lang))
                    {
                        command = String.Format(COMMAND_START_WITH_NL_NO_CFA, lang);
                    }
                    else
                    { // no need to specify locale - run with default locale 
                        command = COMMAND_START_NO_CFA;
                    }
                }
                else
                {
                    // If a daemon already runs on the sandbox, its info is reused and marked not
                    // owned, and the channel is opened; no process is launched. Start then stores
                    // the returned info.
                    FSDaemonConnectionInfo existingConnectionInfo = DaemonUtils.GetDaemonConnectionInformation(localFileArea, monitor);
                    if (existingConnectionInfo != null)
                    {
                        RTCTrace.Msg(TraceLevel.Warning, string.Format("Getting port and key information from the metadata of a running Daemon, URI {0}, key {1}", existingConnectionInfo.BaseURI, existingConnectionInfo.Key));
                        ownDaemon = false;
                        FilesystemDaemonController.DefaultInstance.OpenNotificationChannel(localFileArea, existingConnectionInfo);
                        return existingConnectionInfo;
                    }


                    // A root path such as C:\ ends in a backslash, which Windows argument parsing
                    // would read as escaping a closing quote, so roots use the unquoted templates.
                    if (!ResilientPath.IsDirectoryRoot(localSandbox))
                    {
                        if (!String.IsNullOrEmpty(lang))
                        { // start with specified locale
                            command = String.Format(COMMAND_START_WITH_NL, lang, localSandbox);
                        }
                        else
                        { // no need to specify locale - run with default locale 
                            command = String.Format(COMMAND_START, localSandbox);
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(lang))
                        { // start with specified locale
                            command = String.Format(COMMAND_START_ROOT_FOLDER_WITH_NL, lang, localSandbox);
                        }
                        else
                        { // no need to specify locale - run with default locale 
                            command = String.Format(COMMAND_START_ROOT_FOLDER, localSandbox);
                        }
                    }
                  }
          
                if (debugDaemon)
                {
                    // Debug arguments are appended after all start arguments.
                    command += debugArgs;
                }
                RTCTrace.Msg(TraceLevel.Info, "Running daemon with arguments " + command);
                // The process is created with stdout and stderr redirected but is not started yet.
                daemonProcess = CreateProcess(scmPath, command);

                // Each buffer collects one stream's lines on the event threads; the polling loop
                // reads them under the buffer's lock.
                OutputBuffer outputBuilder = new OutputBuffer();
                OutputBuffer errorBuilder = new OutputBuffer();
                
                // The handlers must be attached before BeginOutputReadLine and BeginErrorReadLine,
                // so that no line arrives before they are in place.
                daemonProcess.OutputDataReceived += outputBuilder.ReadHandler;
                daemonProcess.ErrorDataReceived += errorBuilder.ReadHandler;
                daemonProcess.Exited += OnProcessExited;
                
                RTCTrace.Msg(TraceLevel.Warning, "FileSystemDaemon: trying to start a new daemon process");

                daemonProcess.Start();
                daemonProcess.BeginOutputReadLine();
                daemonProcess.BeginErrorReadLine();

                // 1 work for process start
                monitor.Worked(1);
                // On cancel, Stop(null) runs while daemonProcess is still set, so the stop command
                // is sent before the OperationCanceledException is rethrown.
                if (monitor.Canceled)
                {
                    Stop(null);
                    throw new OperationCanceledException();
                }

                // Allows at most 60 polling passes of up to 2 seconds each, about 120 seconds in
                // total. Each new output line wakes the wait early, so a pass can be shorter.
                int maxTimeInSec = 60;
                FSDaemonConnectionInfo connectionInfo = null;
                // Standard output is parsed again only when its line count has changed since the
                // last attempt.
                int lastLineCount = 0;

                // this is to detect an early start up failure
                while (connectionInfo == null && maxTimeInSec > 0)
                {
                    // 1 work for each loop
                    monitor.Worked(1);
                    if (monitor.Canceled)
                    {
                        Stop(null);
                        throw new OperationCanceledException();
                    }

                    // HasExited is sampled before the wait. After an exit, WaitForExit() with no
                    // timeout waits for asynchronous output reading to finish, so the final parse
                    // sees all output.
                    bool exited = daemonProcess.HasExited;
                    if (exited)
                    {
                        daemonProcess.WaitForExit();
                    }

                    lock (outputBuilder)
                    {
                        // Monitor.Wait needs the lock on outputBuilder, which is the same object
                        // OutputBuffer locks on. It releases that lock and returns on a pulse from
                        // ReadHandler or after 2000 ms.
                        Monitor.Wait(outputBuilder, 2000);  // wait up to 2 secs per loop or until new output arrives
                        int lineCount = outputBuilder.NumberOfLines;
                        String msg = "FileSystemDaemon: trying to create connection info from command " + outputBuilder.Buffer;
                
                        RTCTrace.Msg(TraceLevel.Warning, msg);
                        // At least two stdout lines are needed. Example: at 1 line nothing is
                        // parsed; at 2 lines a parse is tried; if that fails, the next try waits
                        // until the count changes to 3 or more.
                        if (lineCount >= 2 && lineCount != lastLineCount)
                        {
                            connectionInfo = FSDaemonConnectionInfo.CreateFromCommandOutput(outputBuilder.Buffer);
                            lastLineCount = lineCount;
                            if (connectionInfo != null)
                            {
                                ownDaemon = true;
                            }
                        }
                        // When stdout gives no result, stderr is parsed on every pass; any info
                        // found there means the daemon is not owned.
                        if (connectionInfo == null)
                        {
                            connectionInfo = FSDaemonConnectionInfo.CreateFromErrorOutput(errorBuilder.Buffer);
                            ownDaemon = false;
                        }
                    }
                    // Once the process has exited, the loop ends after this last parse attempt.
                    if (exited)
                    {
                        break;
                    }
                    --maxTimeInSec;
                }
                
                // When the process exited without info, the exception message carries stderr if it
                // has any text, otherwise stdout.
                if (daemonProcess.HasExited && connectionInfo == null)
                {
                    string errorOutput = errorBuilder.Buffer;
                    if (errorOutput.Length > 0)
                        throw new FSDaemonConnectionException(string.Format(
                            FilesystemServiceResources.FilesystemDaemon_error_start_error_in_output, scmPath,
                            localFileArea, errorOutput));
                    else
                        throw new FSDaemonConnectionException(string.Format(
                            FilesystemServiceResources.FilesystemDaemon_error_start_exited, scmPath, localFileArea,
                            outputBuilder.Buffer));
                }

                // Reached when the process is still running after the polling passes ran out
                // without any parseable output.
                if (connectionInfo == null)
                {
                    throw new FSDaemonConnectionException(string.Format(FilesystemServiceResources.FilesystemDaemon_error_cannot_get_key_port, scmPath, localFileArea, outputBuilder.Buffer));
                }

                // Detaching the handlers once info is obtained stops further daemon output from
                // being buffered.
                daemonProcess.OutputDataReceived -= outputBuilder.ReadHandler;
                daemonProcess.ErrorDataReceived -= errorBuilder.ReadHandler;

                RTCTrace.Msg(TraceLevel.Warning, String.Format("Started new SCM daemon ({0}) at {1}: {2}", scmPath, localFileArea, connectionInfo));

                // Dropping the handle of a daemon that is not owned makes Stop skip the stop
                // command for it.
                if (!ownDaemon)
                {
                    daemonProcess = null;
                }
                
                ConnectionInfo = connectionInfo;
                // IsAttachedToARunningDaemon later checks this channel, so the next start on this
                // sandbox returns early.
                FilesystemDaemonController.DefaultInstance.OpenNotificationChannel(localFileArea, connectionInfo);

                return connectionInfo;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (FSDaemonConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other exception, for example from Process.Start, is wrapped with the scm
                // path and the sandbox; cancellation and connection exceptions pass through
                // unchanged.
                throw new FSDaemonConnectionException(
                    String.Format(FilesystemServiceResources.FilesystemDaemon_error_exeption_thrown, scmPath,
                                  localFileArea, e));
            }
            finally
            {
                // Runs on every exit path, including the early returns.
                monitor.Done();
            }            
        }

        /// <summary>
        /// Accumulates the lines of one redirected stream. Every access locks on the instance, and
        /// each appended line wakes any thread waiting in InternalStart.
        /// </summary>
        private class OutputBuffer
        {
            private readonly StringBuilder processOutput = new StringBuilder();
            private int numLines;

            public void ReadHandler(Object sendingProcess, DataReceivedEventArgs outLine)
            {
                // Null data marks the end of the stream. Empty lines are skipped as well, so they
                // never count toward NumberOfLines.
                if (!String.IsNullOrEmpty(outLine.Data)) 
                {
                    lock(this) 
                    {
                        processOutput.Append(outLine.Data).Append(Environment.NewLine);
                        numLines++;
                        // Wakes the Monitor.Wait in InternalStart's polling loop, which waits on
                        // this same object.
                        Monitor.PulseAll(this);
                    }
                }
            }

            public int NumberOfLines
            {
                get
                {
                    int lines;
                    lock (this)
                    {
                        lines = numLines;
                    }
                    return lines;
                }
            }

            public string Buffer
            {
                get
                {
                    string output;
                    lock (this)
                    {
                        output = processOutput.ToString();
                    }
                    return output;
                }
            }
        }

        /// <summary>
        /// Only traces the exit; InternalStart detects the exit itself through HasExited.
        /// </summary>
        private void OnProcessExited(object sender, System.EventArgs e)
        {
            RTCTrace.Msg(TraceLevel.Info, String.Format("Process exited for SCM daemon ({0}) on {1}", scmPath, localFileArea));
        }

        
        
        /// <summary>
        /// Checks to see if the file area has a running daemon associated.
        /// </summary>
        /// <returns>true if the daemon is attached to a file area</returns>
        internal bool IsAttachedToARunningDaemon()
        {
            // Attachment is judged only by whether the controller has a notification channel for
            // this sandbox, not by inspecting any process.
            return FilesystemDaemonController.DefaultInstance.HasActiveNotificationChannel(localFileArea);
        }

        internal void Stop(IProgressMonitor monitor)
        {
            monitor =
                ProgressMonitorUtil.BeginWork(monitor, FilesystemServiceResources.FilesystemDaemon_operation_stop, 1);
            try
            {
                RTCTrace.Msg(TraceLevel.Warning, "FileSystemDaemon: daemon stop for CFA " + localFileArea);
                // A daemon this instance started is ended with the stop command; one found running
                // belongs to another client and is left running. The stored info is cleared.
                if (daemonProcess != null)
                {
                    // Stdout is read to the end before WaitForExit, so a full output pipe cannot
                    // block the stop process.
                    Process stopProcess = CreateProcess(scmPath, String.Format(COMMAND_STOP, localFileArea));
                    stopProcess.Start();
                    stopProcess.StandardOutput.ReadToEnd();
                    stopProcess.WaitForExit();
                    daemonProcess = null;
                }
                // The channel is closed and the stored info cleared whether or not a stop command
                // was sent.
                FilesystemDaemonController.DefaultInstance.CloseNotificationChannel(localFileArea);
                ConnectionInfo = null;
                return;
            }
            
            catch (Exception e)
            {
                // Any failure, including a failing stop process, is wrapped with the scm path and
                // the sandbox.
                throw new FSDaemonConnectionException(
                    String.Format(FilesystemServiceResources.FilesystemDaemon_error_stop_exception_occurred, scmPath,
                                  localFileArea, e));
            }
            finally
            {
                monitor.Done();
            }
        }

        /**
         * A utility to create a process with the given arguments that redirects the standard and error outpus
         */
        private static Process CreateProcess(string commandName, string arguments)
        {
            // UseShellExecute must be false for the standard streams to be redirected.
            Process newProcess = new Process();
            newProcess.StartInfo.FileName = commandName;
            newProcess.StartInfo.Arguments = arguments;
            newProcess.StartInfo.CreateNoWindow = true;
            newProcess.StartInfo.UseShellExecute = false;
            newProcess.StartInfo.RedirectStandardOutput = true;
            newProcess.StartInfo.RedirectStandardError = true;

            return newProcess;
        }

        /**
         * Determines if the scm toolkit exists and returns the path. Otherwise it throws 
         */
        private static String GetSCMExePath()
        {
            // Builds the executable path from the third-party folder plus the relative path, and
            // throws FSDaemonConnectionException if no file exists there.
            String baseTPLocation = EnvironmentUtil.Get3rdPartyFolderLocation();
          
            String maybeScmPath = ResilientPath.Combine(baseTPLocation, RELATIVE_SCM_PATH);

            if (File.Exists(maybeScmPath))
            {
                return maybeScmPath;
            }

            // the path is not valid so return an error
            throw new FSDaemonConnectionException(
                String.Format(FilesystemServiceResources.FilesystemDaemon_error_scm_path_not_valid, maybeScmPath));
        }
    
        /// <summary>
        /// Random.Next treats the upper bound as exclusive, so debug ports range from 7777 to 9999.
        /// </summary>
        static int RANDOM_SEED_MIN  = 7777;
        static int RANDOM_SEED_MAX  = 10000;

        /// <summary>
        /// A single static Random is shared by all instances, so instances created in quick
        /// succession do not repeat one seed.
        /// </summary>
        static Random random = new Random();
    }
    
}
