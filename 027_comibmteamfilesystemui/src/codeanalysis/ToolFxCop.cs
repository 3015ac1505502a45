using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Xml;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.process.ui.teamadvisor.events;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.filesystem.ui.codeanalysis
{
    /// <summary>
    /// This class represents the FxCop tool
    /// It has been designed to be static in nature since only one version of FxCop can be installed
    /// on the system at any given time.
    /// </summary>
	public class ToolFxCop : ICodeAnalysisTool
    {
        /// <summary>
        /// The id for the FxCop tool
        /// </summary>
        public const string TOOL_ID = "com.ibm.team.scm.vsclient.fxcop";

        private const string FXCOP_PROBLEM_ID = "fxcop_analysys_failed_error";
        private const string ProjectNameAttribute = "projectname";
        private const string ProjectPathAttribute = "projectpath";
        private const string OutputfilePathAttribute = "outputfilepath";
        private const string FxCopError = "FixCategory=\"Breaking\"";

        /// <summary>
        /// Map that stores the UUIDs of the successfully built FxCop targets mapped to their 
        /// respective binary modification times.
        /// </summary>
        private readonly IDictionary<string, long> successfulRuns;

        #region Constructors

        /// <summary>
        /// Default constructor to create a new instance of this tool
        /// </summary>
        private ToolFxCop()
        {
            // Entries are keyed by project UniqueName. The map lives as long as DefaultInstance,
            // so skip decisions persist across Execute calls.
            this.successfulRuns = new Dictionary<string, long>(1);
            // The handler is static and is attached once, when DefaultInstance is created. The
            // single instance therefore serves every advice event for the life of the process.
            TeamAdvisorEventMediator.DefaultInstance.NewActionAdvises += new System.EventHandler<AdviseActionEventArgs>(NewActionAdvises);
        }

        #endregion Constructors

        #region Static Members

        /// <summary>
        /// The default instance of ToolFxCop
        /// </summary>
        public static ToolFxCop DefaultInstance = new ToolFxCop();

        #endregion Static Members

        #region Advice
        private static void NewActionAdvises(object sender, AdviseActionEventArgs e)
        {
            string problemID = CodeAnalysisUtil.GetAdviceProblemId(e.Data);

            // The action is offered only for advice items created by this tool. Their Data root
            // element is named after FXCOP_PROBLEM_ID in GetXMLData.
            if(FXCOP_PROBLEM_ID.Equals(problemID))
            {
                AdviseActionEventArgs.ActionData action = 
                    new AdviseActionEventArgs.ActionData(FilesystemUIResources.OpenLogFileAction, 
                    new AdviseAction(OpenOutputFile));
                e.ActionInfo.Add(action);
            }
        }

        private static void OpenOutputFile(string repositoryurl, string xmldata)
        {
            System.Collections.Generic.IDictionary<string, string> attributes = CodeAnalysisUtil.GetActionData(xmldata);
            string outputFile;
            attributes.TryGetValue(OutputfilePathAttribute, out outputFile);
            // Advice from a run with no surviving log file carries no path, so there is nothing to
            // open.
            if (!string.IsNullOrEmpty(outputFile))
            {
                try
                {
                    // The path is started through the shell's file association, so the program
                    // that opens a .fxcop, .xml or .log file depends on that association.
                    Process.Start(outputFile);
                }
                catch (System.Exception e)
                {
                    // A failure is shown to the user in a generic error dialog, and the path and
                    // exception message go only to the trace.
                    MessageDialog.Error(null, FilesystemUIResources.OpenFileTitle, FilesystemUIResources.ErrorOpeningLogFile);
                    RTCTrace.Msg(TraceLevel.Warning, string.Format("Unable to open the FxCop file {0}", outputFile));
                    RTCTrace.Msg(TraceLevel.Warning, e.Message);
                }
            }
        }
        #endregion Advice

        #region Properties

        /// <summary>
        /// Property to get the Id of this tool
        /// </summary>
        public string ToolID
        {
            get
            {
                return ToolFxCop.TOOL_ID;
            }
        }

        #endregion

        #region Instance Methods

        #region ICodeAnalysisTool Members

        /// <summary>
        /// This method returns the configuration data specific to this tool.  Tools are free to
        /// create their own schema for this data, however they must extend the CodeAnalysisToolConfigData
        /// to enable the server to track which node is which type of Tool.
        /// </summary>
        /// <param name="overrulable">If <code>true</code>, then the specified instance of 
        /// CodeAnalysisToolConfigData can be overriden by other CodeAnalysisToolConfigData instances.
        /// If <code>false</code>, then this instance of CodeAnalysisToolConfigData will overrule 
        /// other CodeAnalysisToolConfigData instances.</param>
        /// <param name="toolDataXML">This tool's configuration data in XML format.</param>
        /// <returns>The ChecktoolData specific to this type of tool</returns>
        public CodeAnalysisToolConfigData GetToolData(bool overrulable, string toolDataXML)
        {
            return new FxCopConfigData(overrulable, toolDataXML);
        }

        /// <summary>
        /// This method runs FxCop per the users configuration preferences.
        /// In general, only one version of FxCop can exist on a given system so the tool will
        /// assume that the path specified points to the "FxCmd" executable which is used to 
        /// perform these tasks for the user.  No assumptions will be made about the location, 
        /// so the user must specify the path to the FxCmd executable.  If the user provides
        /// invalid arguments to the FxCop then this task will fail, so it is the users responsibility
        /// to make sure the Arguments are valid so the task will execute properly.
        /// </summary>
        /// <param name="projects">The array of child projects that need to have their 
        /// assemblies checked.</param>
        /// <param name="configData">The <code>CodeAnalysisToolConfigData</code> containing the 
        /// configuarion for this tool.</param>
        /// <param name="monitor">The progress monitor</param>
        /// <returns>The list of <code>SubOperationData</code> containing all the sub operations
        /// captured for this instance of FxCop.
        /// <para>This method can be called by a non UI thread</para></returns>
        public List<SubOperationData> Execute(ProjectInfo[] projects, CodeAnalysisToolConfigData configData,  IProgressMonitor monitor)
        {
            List<SubOperationData> subops = new List<SubOperationData>(1);

            if (projects != null && projects.Length > 0)
            {
                // Each project is given a fixed 25 units of work. The total is 25 times the
                // project count, and the finally block always reports the project's share, even if
                // an exception escapes.
                int n = 25; // work per project.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(FilesystemUIResources.RunningCodeAnalysisToolMsg, configData.ToolName), n * projects.Length);

                foreach (ProjectInfo projInfo in projects)
                {
                    try
                    {
                        RTCTrace.Msg(TraceLevel.Info, "Running FxCop on project: " + projInfo.ProjectName);
                        monitor.Subtask = string.Format(FilesystemUIResources.AnalysingProjectMsg, projInfo.ProjectName);

                        string outputFilePath = CodeAnalysisUtil.GetProjectOutputFilePath(projInfo);
                        string uuid = projInfo.UniqueName;
                        // A binary that is missing or older than the project cannot be analysed
                        // meaningfully. It is reported as an error and no FxCop process is started
                        // for it.
                        if (CodeAnalysisUtil.IfProjectBuildRequired(outputFilePath, projInfo.LastModified))
                        {
                            subops.Add(new SubOperationData(string.Empty)
                            {
                                Severity = Severity.ERROR,
                                Message = string.Format(FilesystemUIResources.CodeAnalysisMsg, configData.ToolName),
                                Problem = FilesystemUIResources.ProjectOutputFileNotValdMsg,
                                Reason = string.Format(FilesystemUIResources.ProjectOutputFileNotValidError, projInfo.ProjectName)
                            });
                        }
                        else if (CodeAnalysisUtil.IfAnalysisRequired(outputFilePath, successfulRuns, uuid))
                        {
                            // FxCop options are process based - so create process.
                            CodeAnalysisUtil.OutputBuffer output = new CodeAnalysisUtil.OutputBuffer();
                            CodeAnalysisUtil.OutputBuffer error = new CodeAnalysisUtil.OutputBuffer();

                            // The old XML log, result file and console log are removed before the
                            // run. Otherwise a file left by an earlier run could be read by
                            // IfAnalysisSucceed or offered by GetLogFilePath as if this run had
                            // produced it.
                            ClearFxCopLogs(projInfo);
                            Process p = CreateFxCopProcess(configData, projInfo.FullPath, GetArguments(configData, projInfo));
                            p.OutputDataReceived += new DataReceivedEventHandler(output.ReadHandler);
                            p.ErrorDataReceived += new DataReceivedEventHandler(error.ReadHandler);
                            p.Start();
                            // Both streams are read asynchronously before WaitForExit. If either
                            // redirected pipe is left undrained, FxCmd can block on a full buffer
                            // and WaitForExit never returns.
                            p.BeginOutputReadLine();
                            p.BeginErrorReadLine();
                            // This waits with no timeout, so a FxCmd process that hangs also
                            // stalls this loop and the progress monitor.
                            p.WaitForExit();

                            // If FxCop Cmd run has non zero exit code or FxCop log file has some error
                            // capture the standard output and error into a file.
                            if (p.ExitCode != 0 || !IfAnalysisSucceed(projInfo, successfulRuns))
                            {
                                // The console log holds stdout, then an empty line, then stderr.
                                // It is written only on failure, and File.CreateText overwrites
                                // any existing file of that name.
                                var outputFile = File.CreateText(Path.Combine(projInfo.FullPath, GetConsoleLogFileName(projInfo.OutFileName)));
                                outputFile.Write(output.Buffer);
                                outputFile.WriteLine(string.Empty);
                                outputFile.Write(error.Buffer);
                                outputFile.Close();
                                subops.Add(new SubOperationData(string.Empty)
                                {
                                    Severity = Severity.ERROR,
                                    Message = string.Format(FilesystemUIResources.CodeAnalysisMsg, configData.ToolName),
                                    Problem = string.Format(FilesystemUIResources.ProjectFailedAnalysisError, projInfo.ProjectName, configData.ToolName),
                                    Data = GetXMLData(projInfo, p.ExitCode == 0),
                                    Reason = GetProblemText(output.Buffer)
                                });
                            }
                            else
                            {
                                // This records the run a second time with the same key.
                                // IfAnalysisSucceed has already stored the ticks, so keep the two
                                // writes consistent if either one changes.
                                CodeAnalysisUtil.AddSuccessRun(outputFilePath, successfulRuns, uuid);
                            }
                        }
                    }
                    finally
                    {
                        RTCTrace.Msg(TraceLevel.Info, "Finished Running FxCop on project: " + projInfo.ProjectName);
                        monitor.Worked(n);
                    }
                }
            }

            // The caller gets null, not an empty list, when no project produced an error. This
            // also happens when projects is null or empty.
            return subops.Count > 0 ? subops : null;
        }

        /// <summary>
        /// Checks to see if the path provided for the tool is valid
        /// </summary>
        /// <param name="configData">The CodeAnalysisToolConfigData containing the tool path</param>
        /// <returns>True if the install path for the tool is a valid path</returns>
        public bool IsToolPathValid(CodeAnalysisToolConfigData configData)
        {
            return CodeAnalysisUtil.IsValidFile(GetFxCopPath(configData));
        }

        /// <summary>
        /// This method is called to display a the Code Check Tool not found.
        /// </summary>
        /// <param name="configData">The configuration data for this tool</param>
        /// <returns>The <code>SubOperationData</code> for the Tool Not Found message</returns>
        public SubOperationData RaiseToolNotFound(CodeAnalysisToolConfigData configData)
        {
            SubOperationData soData = new SubOperationData(string.Empty)
            {
                Message = FilesystemUIResources.AnalysisErrorMsg,
                Problem = string.Format(FilesystemUIResources.AnalysisToolNotFoundMsg, configData.ToolName, configData.ToolID, configData.ToolHome)
            };
            RTCTrace.Msg(TraceLevel.Error, string.Format("FxCop command not found"));

            return soData;
        }

        #endregion ICodeAnalysisTool Members

        /// <summary>
        /// Utility function to build the problem text from the output written by FxCop.
        /// </summary>
        /// <param name="outputBuffer">Output sent by FxCop on the console</param>
        /// <returns>The problem text reporting the number of output lines</returns>
        private static string GetProblemText(string outputBuffer)
        {
            // Return theFxCop build messages
            if (outputBuffer != null)
            {
                // Only the number of non-empty CRLF-separated lines is reported, not their text.
                // Output that uses bare LF line breaks counts as a single line.
                string[] lines = outputBuffer.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                return string.Format(FilesystemUIResources.FxCopAnalysisErrorMsgHeader, lines.Length);
            }
            return FilesystemUIResources.AnalysisErrorMsgGenericHeader;
        }

        /// <summary>
        /// Utility function to create FxCop start info process  
        /// </summary>
        /// <param name="configData">The <code>CodeAnalysisToolConfigData</code> containing the 
        /// configuarion for this tool.</param>
        /// <returns>FxCopProcess</returns>
        private static Process CreateFxCopProcess(CodeAnalysisToolConfigData configData, string workingDirectory, string arguments)
        {
            var p = new Process()
            {
                StartInfo = 
                {
                        WorkingDirectory = workingDirectory,
                        FileName = GetFxCopPath(configData),
                        Arguments = arguments,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                }
            };

            return p;
        }

        /// <summary>
        /// The method to clear FxCop logs. Clears the default log, FxCop output file and
        /// console log capturing the stdout and std error.
        /// </summary>
        /// <param name="info">The project information.</param>
        private static void ClearFxCopLogs(ProjectInfo info)
        {
            // Delete log file if exists.
            string outURI = Path.Combine(info.FullPath, GetLogFileName(info.OutFileName));
            if (File.Exists(outURI))
            {
                File.Delete(outURI);
            }

            // Delete FxCop output file if any exist.
            outURI = Path.Combine(info.FullPath, GetOutPutFileName(info.OutFileName));
            if (File.Exists(outURI))
            {
                File.Delete(outURI);
            }

            // Delete console Log file if any exist.
            outURI = Path.Combine(info.FullPath, GetConsoleLogFileName(info.OutFileName));
            if (File.Exists(outURI))
            {
                File.Delete(outURI);
            }
        }

        /// <summary>
        /// The method to obtain FxCop log files and check if the analysis succeeded or failed.
        /// </summary>
        /// <param name="info">project info.</param>
        /// <returns>true if FxCop analysis succeeded.</returns>
        private static bool IfAnalysisSucceed(ProjectInfo info, IDictionary<string, long> successMap)
        {
            string outURI = Path.Combine(info.FullPath, GetLogFileName(info.OutFileName));
            if (CodeAnalysisUtil.IsValidFile(outURI))
            {
                string output = File.ReadAllText(outURI);
                // Only the Breaking fix category marks an analysis as failed. A missing or invalid
                // log file counts as success.
                if (output.Contains(FxCopError))
                {
                    return false;
                }
            }

            // For successful build add the time stamp to the success run map
            if (successMap.ContainsKey(info.UniqueName))
            {
                successMap.Remove(info.UniqueName);
            }

            // The key is the project's UniqueName and the value is the binary's UTC last-write
            // ticks. A later IfAnalysisRequired call can compare these ticks to skip a binary that
            // has not changed since its last clean run.
            successMap[info.UniqueName] = File.GetLastWriteTimeUtc(CodeAnalysisUtil.GetProjectOutputFilePath(info)).Ticks;
            return true;
        }

        /// <summary>
        /// Utility function to build the FxCop work  arguments
        /// </summary>
        /// <param name="configData">The <code>CodeAnalysisToolConfigData</code> containing the 
        /// configuarion for this tool.</param>
        /// <param name="pData">The <code>ProjectInfo</code> containing project data</param>
        /// <returns>FxArguments</returns>
        private static string GetArguments(CodeAnalysisToolConfigData configData, ProjectInfo pData)
        {
            // An empty or null Arguments value drops the placeholder entirely, so the command line
            // has no stray blank argument.
            if (!string.IsNullOrEmpty(configData.Arguments))
            {
                // The two /o options name the .fxcop result file and the .xml log. User arguments
                // are inserted as given, before the fixed switches. Invalid user arguments make
                // FxCmd fail, and that failure is reported like any other.
                return string.Format("/f:\"{0}\" /o:\"{1}\" /o:\"{2}\" {3} /searchgac /c /s /q", pData.OutFileName, GetOutPutFileName(pData.OutFileName), GetLogFileName(pData.OutFileName), configData.Arguments);
            }
            else
            {
                return string.Format("/f:\"{0}\" /o:\"{1}\" /o:\"{2}\" /searchgac /c /s /q", pData.OutFileName, GetOutPutFileName(pData.OutFileName), GetLogFileName(pData.OutFileName));
            }
        }

        /// <summary>
        /// The method to get name of output file.
        /// </summary>
        /// <param name="name">name of the assembly</param>
        /// <returns>Output file name</returns>
        private static string GetOutPutFileName(string name) 
        {
            return name + ".fxcop" ;
        }

        /// <summary>
        /// The method to get name of log file.
        /// </summary>
        /// <param name="name">name of the assembly</param>
        /// <returns>log file name</returns>
        private static string GetLogFileName(string name)
        {
            return name + ".xml";
        }

        private static string GetConsoleLogFileName(string name)
        {
            return name + ".fxcop.console.log";
        }

        /// <summary>
        /// The method to get the FxCop path from FxCopConfigData
        /// </summary>
        /// <param name="configData">FxCopConfigData containing the tools path</param>
        /// <returns>FxCopPath if any</returns>
        private static string GetFxCopPath(CodeAnalysisToolConfigData configData) 
        {
            try
            {
                // A ToolHome containing invalid path characters produces null instead of an
                // exception. IsToolPathValid then passes that null on to IsValidFile.
                return CodeAnalysisUtil.GetToolHomePath(configData.ToolHome, configData.Command);
            }
            catch (System.ArgumentException)
            {
                RTCTrace.Msg(TraceLevel.Error, string.Format("The FXCOP_HOME path : {0} has invalid path characters", configData.ToolHome));
                return null;
            }
        }

        private System.String GetXMLData(com.ibm.team.foundation.core.data.ProjectInfo info, bool isCmdRunOk)
        {
            XmlDocument doc = new XmlDocument();
            // The element name doubles as the problem id that NewActionAdvises matches, and the
            // attribute names must match the keys read back in OpenOutputFile.
            XmlElement node = doc.CreateElement(FXCOP_PROBLEM_ID);
            XmlAttribute attr = doc.CreateAttribute(ProjectNameAttribute);
            attr.Value = info.ProjectName;
            node.Attributes.Append(attr);
            attr = doc.CreateAttribute(ProjectPathAttribute);
            attr.Value = info.ProjectPath;
            node.Attributes.Append(attr);
            attr = doc.CreateAttribute(OutputfilePathAttribute);
            attr.Value = GetLogFilePath(info, isCmdRunOk);
            node.Attributes.Append(attr);
            doc.AppendChild(node);
            return doc.InnerXml;
        }

        private static string GetLogFilePath(com.ibm.team.foundation.core.data.ProjectInfo info, bool isCmdRunOk)
        {
            // If the command was successful then the fxcop result file was created
            // otherwise, the console log was created
            string outputFile = Path.Combine(info.FullPath, GetOutPutFileName(info.OutFileName));
            // If the run succeeded but produced no result file, the console log is used as a
            // fallback. If neither file exists the attribute value is null, and OpenOutputFile
            // then does nothing.
            if (!File.Exists(outputFile) || !isCmdRunOk)
            {
                outputFile = Path.Combine(info.FullPath, GetConsoleLogFileName(info.OutFileName));
                if (!File.Exists(outputFile))
                {
                    outputFile = null;
                }
            }
            return outputFile;
        }
        #endregion Instance Methods
    }
}
