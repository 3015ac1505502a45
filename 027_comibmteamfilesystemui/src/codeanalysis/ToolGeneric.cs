/*
 * Runs a user-configured external command over each project and turns failed runs into error
 * results for the team advisor, with an action to open the run's log. Execute skips a project
 * whose output file needs a build, reporting it as an error. It also skips a project whose output
 * file CodeAnalysisUtil finds already analysed in successfulRuns. Otherwise it deletes old logs,
 * starts the tool with redirected output and waits. On a nonzero exit it writes a console log and
 * adds an error whose XML data names the log. The singleton's constructor subscribes
 * NewActionAdvises, which recognises these errors by problem ID and offers OpenOutputFile to read
 * the log path back from that XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.teamadvisor;
using com.ibm.team.process.ui.teamadvisor.events;

namespace com.ibm.team.filesystem.ui.codeanalysis
{
    public class ToolGeneric : ICodeAnalysisTool
    {
        /// <summary>
        /// Identifier this tool reports through ToolID.
        /// </summary>
        public const string TOOL_ID = "com.ibm.team.scm.vsclient.generic";

        //Constants related to how we retrieve conflict items when we get advise back
        private const string GENERIC_TOOL_PROBLEM_ID = "generic_tool_analysys_failed_error";
        /// <summary>
        /// Attribute names GetXMLData writes on the problem element; OpenOutputFile looks up
        /// outputfilepath among them when the user asks to open the log.
        /// </summary>
        private const string ProjectNameAttribute = "projectname";
        private const string ProjectPathAttribute = "projectpath";
        private const string OutputfilePathAttribute = "outputfilepath";    

        /// <summary>
        /// The single instance; the constructor is private, so this initializer makes the only
        /// subscription to the advisor mediator.
        /// </summary>
        public static ToolGeneric DefaultInstance = new ToolGeneric();

        /// <summary>
        /// Keyed by project unique name; CodeAnalysisUtil.AddSuccessRun fills it after a zero exit
        /// and IfAnalysisRequired consults it, and since it lives as long as the instance it
        /// carries over between Execute calls.
        /// </summary>
        private readonly IDictionary<String, Int64> successfulRuns;

        /// <summary>
        /// Extension of the tool's own log, reset from the arguments on each analysed project;
        /// GetLogFileName yields null while it is null or empty.
        /// </summary>
        private String outFileExt;

        private ToolGeneric()
        {
            successfulRuns = new Dictionary<string, Int64>(1);

            /*
               This below code handles the advise action that we get back from the analysis.
             * Analysis action can be overriden ( or overloaded ) here.
             */
            TeamAdvisorEventMediator.DefaultInstance.NewActionAdvises += NewActionAdvises;
        }

        /// <summary>
        /// Only advice whose problem ID equals GENERIC_TOOL_PROBLEM_ID, the same constant
        /// GetXMLData uses as its element name, gets the open-log action; other advice passes
        /// through untouched.
        /// </summary>
        private static void NewActionAdvises(object sender, AdviseActionEventArgs e)
        {
            var problemId = CodeAnalysisUtil.GetAdviceProblemId(e.Data);
            if (GENERIC_TOOL_PROBLEM_ID.Equals(problemId))
            {
                e.ActionInfo.Add(new AdviseActionEventArgs.ActionData(FilesystemUIResources.OpenLogFileAction,
                                                                      OpenOutputFile));
            }
        }

        /// <summary>
        /// Reads the path that GetXMLData stored and opens it with Process.Start; when
        /// GetLogFilePath found no log the path is empty or absent and nothing happens.
        /// </summary>
        private static void OpenOutputFile(String repositoryurl, String xmldata)
        {
            var propertyList = CodeAnalysisUtil.GetActionData(xmldata);
            String outputfile;
            propertyList.TryGetValue(OutputfilePathAttribute, out outputfile);
            if(!String.IsNullOrEmpty(outputfile))
            {
                try
                {
                    Process.Start(outputfile);
                }
                catch(Exception e)
                {
                    // A failure to open is shown to the user and traced instead of being thrown
                    // out of the advisor action.
                    MessageDialog.Error(null, FilesystemUIResources.OpenFileTitle,
                                        FilesystemUIResources.ErrorOpeningLogFile);
                    RTCTrace.Msg(TraceLevel.Warning, String.Format("Unable to open the log file {0}", outputfile));
                    RTCTrace.Msg(TraceLevel.Warning, e.Message);
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// Returns null, not an empty list, when no project produced an error, including for a null
        /// or empty project array. Each project's try has no catch, so an exception ends the loop
        /// and reaches the caller, but its finally still counts that project's work first.
        /// </summary>
        public List<SubOperationData> Execute(ProjectInfo[] projects, CodeAnalysisToolConfigData configData,
                                              IProgressMonitor monitor)
        {
            var subOperationData = new List<SubOperationData>(1);
            if (projects != null && projects.Length > 0)
            {
                int WORK_PER_PROJECT = 25; // SCMSAT should define the amount of work.

                // Total work is 25 units per project; for 4 projects the monitor expects 100, and
                // each iteration reports its 25 in the finally block.
                monitor = ProgressMonitorUtil.BeginWork(monitor,
                                                        String.Format(FilesystemUIResources.RunningCodeAnalysisToolMsg,
                                                                      configData.ToolName),
                                                        WORK_PER_PROJECT * projects.Length);

                foreach (var project in projects)
                {
                    try
                    {
                        RTCTrace.Msg(TraceLevel.Info, "Running Analysis on project: " + project.ProjectName);
                        monitor.Subtask = String.Format(FilesystemUIResources.AnalysingProjectMsg,
                                                        project.ProjectName);
                        /*
                         * Code analysis interface and fwk was written with the assumption
                         * that it will analyze bunch of java projects which have the output file like class/pm/src or gpl.jar etc.
                         * Hence they use uniquename to uniquely identify the project and use the same during analysis.
                         */
                        var outputFile = CodeAnalysisUtil.GetProjectOutputFilePath(project);
                        // Key into successfulRuns, both for deciding whether to analyse and for
                        // recording a successful run.
                        var uniqueName = project.UniqueName;

                        // CodeAnalysisUtil decides from the output file and the project's
                        // LastModified whether a build is needed; such a project is reported as an
                        // error and the tool is not run on it.
                        if (CodeAnalysisUtil.IfProjectBuildRequired(outputFile, project.LastModified))
                        {
                            subOperationData.Add(new SubOperationData(String.Empty)
                                                     {
                                                         Severity = Severity.ERROR,
                                                         Message =
                                                             String.Format(
                                                                 FilesystemUIResources.CodeAnalysisMsg,
                                                                 configData.ToolName),
                                                         Problem = FilesystemUIResources.ProjectOutputFileNotValdMsg,
                                                         Reason =
                                                             String.Format(
                                                                 FilesystemUIResources.ProjectOutputFileNotValidError,
                                                                 project.ProjectName)
                                                     });
                        }
                            /*
                                 * CheckSum should be validated before attempting to  analyze.
                                 * Currently we do not have way to check Custom Tools, Rules,even project description file has changed or is modified since last analysis.
                                 * Hence we introduced a way to uniquely identify the analysis done for a project using the timestamp of the file.
                                 * This may not be robust enough as analysis is driven by Custom Tool, Rules & project description output (.project). 
                                 */
                        else if (CodeAnalysisUtil.IfAnalysisRequired(outputFile, successfulRuns, uniqueName))
                        {
                            // Standard output and standard error get separate buffers, filled by
                            // the asynchronous read handlers attached below.
                            var errorOutputBuffer = new CodeAnalysisUtil.OutputBuffer();
                            var outputBuffer = new CodeAnalysisUtil.OutputBuffer();
                            ClearLogs(project);

                            // Reset before the process is built, so GetLogFileName and
                            // GetLogFilePath see the extension for this run's arguments.
                            outFileExt = GetOutFileExtension(configData.Arguments); 
                            var process = CreateProcess(configData, project.FullPath, GetArguments(configData, project));
                            // Handlers are attached before Start so no line of output is missed.
                            process.OutputDataReceived += outputBuffer.ReadHandler;
                            process.ErrorDataReceived += errorOutputBuffer.ReadHandler;
                            process.Start();
                            // The asynchronous reads need a started process with redirected
                            // streams, so they follow Start; they drain both pipes so a chatty
                            // tool cannot block on a full buffer, and the parameterless
                            // WaitForExit also waits for that redirected output to finish.
                            process.BeginOutputReadLine();
                            process.BeginErrorReadLine();
                            process.WaitForExit();

                            // Only the exit code decides failure; a zero exit counts as success
                            // whatever was printed.
                            if (process.ExitCode != 0)
                            {
                                // Writes stdout, a blank line, then stderr into the project
                                // folder, overwriting any earlier file; for an out file "app.jar"
                                // the name is "app.jar.custom.tool.console.log".
                                var file = File.CreateText(Path.Combine(project.FullPath,
                                                                      GetConsoleLogFileName(
                                                                          project.OutFileName)));
                                //log the results & errors in a single file.
                                file.Write(outputBuffer.Buffer);
                                file.WriteLine(string.Empty);
                                file.Write(errorOutputBuffer.Buffer);
                                file.Close();

                                // Data carries the XML from GetXMLData, which lets the open-log
                                // action locate this project's log later.
                                subOperationData.Add(new SubOperationData(String.Empty)
                                                         {
                                                             Severity = Severity.ERROR,
                                                             Message =
                                                                 String.Format(
                                                                     FilesystemUIResources.CodeAnalysisMsg,
                                                                     configData.ToolName),
                                                             Problem =
                                                                 String.Format(
                                                                     FilesystemUIResources.ProjectFailedAnalysisError,
                                                                     project.ProjectName, configData.ToolName),
                                                             Data = GetXMLData(project),
                                                             Reason = GetProblemText(outputBuffer.Buffer)
                                                         });
                            }
                            else
                            {
                                // Recording the run makes later Execute calls skip this project
                                // until IfAnalysisRequired reports a change.
                                CodeAnalysisUtil.AddSuccessRun(outputFile, successfulRuns, uniqueName);
                                // update the success runs.
                            }
                        }
                    }
                    finally
                    {
                        RTCTrace.Msg(TraceLevel.Info, "Finished Analysing the project: " + project.ProjectName);
                        monitor.Worked(WORK_PER_PROJECT);
                    }
                }
            }
            return subOperationData.Count > 0 ? subOperationData : null;
        }

        /// <summary>
        /// Resolves the command path the same way CreateProcess does; invalid path characters give
        /// a null path, which goes on to IsValidFile.
        /// </summary>
        public bool IsToolPathValid(CodeAnalysisToolConfigData configData)
        {
            return CodeAnalysisUtil.IsValidFile(GetToolPath(configData));
        }

        /// <summary>
        /// Builds the not-found result and traces it but doesn't report it; unlike Execute's
        /// results it sets no Severity.
        /// </summary>
        public SubOperationData RaiseToolNotFound(CodeAnalysisToolConfigData configData)
        {
            var subOperationData = new SubOperationData(String.Empty)
                                       {
                                           Message = FilesystemUIResources.AnalysisErrorMsg,
                                           Problem = String.Format(FilesystemUIResources.AnalysisToolNotFoundMsg,
                                                                   configData.ToolName, configData.ToolID,
                                                                   configData.ToolHome)
                                       };
            RTCTrace.Msg(TraceLevel.Error, String.Format("Analysis tool command not found"));
            return subOperationData;
        }

        public String ToolID
        {
            get { return TOOL_ID; }
        }

        /// <summary>
        /// Hands the overrulable flag and the raw settings XML to a GenericConfigData for this
        /// tool.
        /// </summary>
        public CodeAnalysisToolConfigData GetToolData(bool overrulable, string toolDataXML)
        {
            return new GenericConfigData(overrulable, toolDataXML);
        }

        #endregion

        /// <summary>
        /// Takes the text after the first "$1." up to the next space or the end. For "-in $1 -log
        /// $1.xml -v" the plain "$1 " doesn't match, "$1.xml" does, and "xml" is returned. With no
        /// "$1." or nothing after it, the result is null.
        /// </summary>
        private static string GetOutFileExtension(string arguments)
        {
            if(!string.IsNullOrEmpty(arguments) && arguments.Contains("$1."))
            {
                var start = arguments.IndexOf("$1.") + 3; // Log file can have name $1.someext
                var buffer = new System.Text.StringBuilder();
                for (; start < arguments.Length && arguments[start] != ' '; start++)
                {
                    buffer.Append(arguments[start]);
                }
                if(buffer.Length > 0)
                    return buffer.ToString();
            }
            return null;
        }

        /// <summary>
        /// Joins tool home and command through CodeAnalysisUtil; an ArgumentException is traced as
        /// bad path characters and becomes null.
        /// </summary>
        private static string GetToolPath(CodeAnalysisToolConfigData configData)
        {
            try
            {
                return CodeAnalysisUtil.GetToolHomePath(configData.ToolHome, configData.Command);
            }
            catch (ArgumentException)
            {
                RTCTrace.Msg(TraceLevel.Error,
                             String.Format("The CUSTOM_TOOL path : {0} has invalid path characters",
                                           configData.ToolHome));
                return null;
            }
        }

        //Delete the logs generated by previous runs, so the results should reflect the current state of the tool execution.
        private void ClearLogs(ProjectInfo info)
        {
            // With no extension known, GetLogFileName gives null and only the console log below is
            // deleted.
            var file = GetLogFileName(info.OutFileName);
            if(!string.IsNullOrEmpty(file))
            {
                var aFile = Path.Combine(info.FullPath, file);
                if(File.Exists(aFile))
                    File.Delete(aFile);
            }
            var consoleLogFile = Path.Combine(info.FullPath, GetConsoleLogFileName(info.OutFileName));
            if (File.Exists(consoleLogFile))
                File.Delete(consoleLogFile);
        }

        /// <summary>
        /// For "app.jar" with extension "xml" this gives "app.jar.xml"; the '.' is added here, so
        /// outFileExt holds no leading dot.
        /// </summary>
        private string GetLogFileName(string name)
        {
            return !string.IsNullOrEmpty(outFileExt) ? (name + '.' + outFileExt) : null;
        }

        #region Process and command related methods

        /// <summary>
        /// UseShellExecute must be false for stream redirection, and CreateNoWindow keeps a console
        /// from appearing. The project folder as working directory makes relative names such as the
        /// substituted out file name resolve there.
        /// </summary>
        private static Process CreateProcess(CodeAnalysisToolConfigData configData, string workingDirectory,
                                             string arguments)
        {
            return new Process {StartInfo =
                                    { WorkingDirectory = workingDirectory,
                                      FileName = GetToolPath(configData), 
                                      Arguments = arguments, 
                                      CreateNoWindow = true, 
                                      UseShellExecute = false, 
                                      RedirectStandardOutput = true, 
                                      RedirectStandardError = true
                                    }
                              };
        }

        /// <summary>
        /// Null or empty configured arguments run the tool with an empty argument string.
        /// </summary>
        private static String GetArguments(CodeAnalysisToolConfigData configData, ProjectInfo pData)
        {
            return !String.IsNullOrEmpty(configData.Arguments) ? ProcessArguments(configData.Arguments, pData.OutFileName) : String.Empty;
        }

        /*
         This method looks for String "${0}" and ${1} in the arguments
         * and replaces it with file name to be analysed.
         */
        private static String ProcessArguments(string arguments, string name)
        {
            // All placeholders, including the "$1" form, get the same project output file name.
            arguments = arguments.Replace("${0}", name);
            // With name "app.jar", "-in $1 -log $1.xml" becomes "-in app.jar -log app.jar.xml",
            // the same file name GetLogFileName builds from extension "xml".
            return arguments.Replace("${1}", name).Replace("$1", name);
        }

        #endregion

        /// <summary>
        /// The reason shown is the fixed generic header resource, whatever the tool printed.
        /// </summary>
        private static String GetProblemText(string outputBuffer)
        {
            return FilesystemUIResources.AnalysisErrorMsgGenericHeader;
        }

        /// <summary>
        /// Suffix appended to the project's out file name; ClearLogs, Execute and GetLogFilePath
        /// all build the console log name here.
        /// </summary>
        private static String GetConsoleLogFileName(string name)
        {
            return name + ".custom.tool.console.log";
        }

        /// <summary>
        /// Produces one element named after the problem ID with projectname, projectpath and
        /// outputfilepath attributes; InnerXml of the document is just that element.
        /// </summary>
        private String GetXMLData(ProjectInfo info)
        {
            var doc = new XmlDocument();
            var node = doc.CreateElement(GENERIC_TOOL_PROBLEM_ID);
            var attribute = doc.CreateAttribute(ProjectNameAttribute);
            attribute.Value = info.ProjectName;
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute(ProjectPathAttribute);
            attribute.Value = info.ProjectPath;
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute(OutputfilePathAttribute);
            attribute.Value = GetLogFilePath(info);
            node.Attributes.Append(attribute);
            doc.AppendChild(node);
            return doc.InnerXml;
        }

        /// <summary>
        /// Prefers the tool's own log, falls back to the console log, and otherwise returns null.
        /// File.Exists(null) is false, so with no extension the check goes straight to the
        /// fallback.
        /// </summary>
        private string GetLogFilePath(ProjectInfo info)
        {
            var aFile = GetLogFileName(info.OutFileName);
            string path = null;
            if (!string.IsNullOrEmpty(aFile))
                path = Path.Combine(info.FullPath, aFile);
            if (!File.Exists(path))
            {
                path = Path.Combine(info.FullPath, GetConsoleLogFileName(info.OutFileName));
                if (!File.Exists(path))
                    path = null;
            }
            return path;
        }
    }
}
