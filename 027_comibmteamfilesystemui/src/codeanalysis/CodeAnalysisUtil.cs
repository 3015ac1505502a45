using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Xml;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core;
using com.ibm.team.RTC.NET.diagnostic;
using System.Threading;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Controls;


namespace com.ibm.team.filesystem.ui.codeanalysis
{
    /// <summary>
    ///  This class provides utility methods related to code analysis.
    /// </summary>
    internal class CodeAnalysisUtil
    {
        /// <summary>
        /// Placeholder for double quotes inside the arguments attribute; ReplaceInternalQuote turns
        /// it back into a quote.
        /// </summary>
        private const string INTERNAL_QUOTE = "__q_o_e__";

        /// <summary>
        /// Work around to get tool arguments. RBDeveloper throws parse error if command has quote.
        /// This method replaces quotes in arguments tag with a key that will replaced by the converter.
        /// </summary>
        /// <param name="xmlText">The xml text to be parsed</param>
        /// <returns> returns the modified xml string</returns>
        internal static string PreProcessArgumentXml(string xmlText)
        {
            try
            {
                if (!string.IsNullOrEmpty(xmlText))
                {
                    // Assumes the arguments attribute comes before the command attribute;
                    // otherwise the text is returned unchanged.
                    int index = xmlText.IndexOf("arguments=\"");
                    int startIndex = xmlText.IndexOf("command=\"");
                    if ((index != -1) && (startIndex != -1) && (startIndex > (index + "arguments=\"".Length)))
                    {
                        index = index + "arguments=\"".Length;
                        string args = xmlText.Substring(index, startIndex - index);
                        args = args.Trim();
                        // Trimmed text ends with the closing quote of the arguments attribute,
                        // which is dropped so only inner quotes are replaced.
                        args = args.Substring(0, args.Length - 1); // -1 to eliminate quote at the end
                        string tempArgs = args.Replace("\"", INTERNAL_QUOTE);
                        // Replace acts on every occurrence of the argument text in the document,
                        // not only inside the arguments attribute.
                        xmlText = xmlText.Replace(args, tempArgs);
                    }
                }
            }
            catch (Exception)
            {
            }
            return xmlText;
        }

        internal static string ReplaceInternalQuote(string text)
        {
            return text.Replace(INTERNAL_QUOTE, "\"");
        }

        /// <summary>
        ///  resolve any variables in brackets.
        /// </summary>
        /// <param name="envVar"></param>
        /// <returns></returns>
        internal static string GetValueFromEnvVar(string envVar)
        {
            // Strips the "${" prefix and "}" suffix: "${HOME}" becomes "HOME". Callers must check
            // that form first; shorter input throws.
            envVar = envVar.Substring(2, envVar.Length - 3);
            return Environment.GetEnvironmentVariable(envVar);
        }

        internal static string GetArguments(string argumentKey)
        {
            string prgArgs = null;
            if (!string.IsNullOrEmpty(argumentKey))
            {
                if (argumentKey.StartsWith("${") && argumentKey.EndsWith("}"))
                {
                    prgArgs = GetValueFromEnvVar(argumentKey);
                }
            }

            // An unset variable yields null, so the key itself is used, with internal quotes
            // restored. This also throws on a null key.
            return prgArgs == null ? ReplaceInternalQuote(argumentKey) : prgArgs;
        }
        /// <summary>
        ///  To compile toolCommand, tool Home path has to be added.
        /// </summary>
        /// <param name="toolHomeVar"></param>
        /// <param name="toolCommand"></param>
        /// <returns></returns>
        internal static string GetToolHomePath(string toolHomeVar, string toolCommand)
        {
            string toolHome;
            if (!string.IsNullOrEmpty(toolHomeVar) && toolHomeVar.StartsWith("${") && toolHomeVar.EndsWith("}"))
            {
                toolHome = GetValueFromEnvVar(toolHomeVar);
            }
            else
            {
                toolHome = toolHomeVar;
            }
            // A variable that is not set gives null instead of a partial path.
            return toolHome == null ? null : Path.Combine(toolHome, toolCommand);
        }

        /// <summary>
        ///  This method decides if the prjOutFilePath needs to be built or not,
        ///  by comparing the timestamp on build output file and lastModified.
        /// </summary>
        /// <param name="prjOutFilePath"> Project output file path.</param>
        /// <param name="lastModified">JVM time is ticks when last sync was finished on client.</param>
        /// <returns> true if build is required.</returns>
        internal static bool IfProjectBuildRequired(string prjOutFilePath, long lastModified)
        {
            if (File.Exists(prjOutFilePath))
            {
                // Both values are compared as tick counts, so lastModified must use the same epoch
                // and UTC ticks.
                long projectBuildTime = File.GetLastWriteTimeUtc(prjOutFilePath).Ticks;
                return (projectBuildTime < lastModified);
            }
            // A missing output file always forces a build.
            return true;
        }

        /// <summary>
        ///  This method decides whether the code analysis needs to run, by comparing output file that got changed
        ///  since last run.
        /// </summary>
        /// <param name="prjOutFile"> Project output file generated during the project build</param>
        /// <param name="successfulRuns"> map of project ouput file and the last successful run time stamp.</param>
        /// <param name="key"> key to look up.</param>
        /// <returns></returns>
        internal static bool IfAnalysisRequired(string prjOutFile, IDictionary<string, long> successfulRuns, string key)
        {
            if (File.Exists(prjOutFile))
            {
                // With no recorded run the last time is -1, so any existing file needs analysis.
                return File.GetLastWriteTimeUtc(prjOutFile).Ticks > GetLastRun(successfulRuns, key);
            }
            return true;
        }

        /// <summary>
        ///  Once code analysis is done, stale entries will be deleted and updated this dictionary.
        /// </summary>
        /// <param name="prjOutFile"></param>
        /// <param name="successfulRuns"> map of project ouput file and the last successful run time stamp.</param>
        /// <param name="key"> key to look up.</param>
        internal static void AddSuccessRun(string prjOutFile, IDictionary<string, long> successfulRuns, string key)
        {
            if (successfulRuns != null)
            {
                // Callers share the dictionary across threads, so every access locks on it.
                lock (successfulRuns)
                {
                    if (successfulRuns.ContainsKey(key))
                    {
                        successfulRuns.Remove(key);
                    }
                    // Records the output file's write time, not the current time, so later
                    // IfAnalysisRequired checks compare like with like.
                    successfulRuns[key] = File.GetLastWriteTimeUtc(prjOutFile).Ticks;
                }
            }
        }
        private static long GetLastRun(IDictionary<string, long> successfulRuns, string key)
        {
            long lastRunTime = -1;
            if (successfulRuns != null)
            {
                lock (successfulRuns)
                {
                    // TryGetValue sets lastRunTime to 0 when the key is missing, overriding the -1
                    // default; both are below any real file time.
                    successfulRuns.TryGetValue(key, out lastRunTime);
                }
            }
            return lastRunTime;
        }

        #region Diagnostic purpose only.

        /// <summary>
        /// Collects process output lines from the asynchronous data event under a lock. PulseAll
        /// wakes any thread waiting on this buffer for new lines.
        /// </summary>
        internal class OutputBuffer
        {
            private readonly StringBuilder processOutput = new StringBuilder();
            private int numLines;
            public void ReadHandler(object sendingProcess, DataReceivedEventArgs outLine)
            {
                // Empty lines and the null that marks the end of the stream are skipped.
                if (!string.IsNullOrEmpty(outLine.Data))
                {
                    lock (this)
                    {
                        processOutput.Append(outLine.Data).Append(Environment.NewLine);
                        ++numLines;
                        Monitor.PulseAll(this);
                    }
                }
            }
            public string Buffer
            {
                get
                {
                    string result;
                    lock (this)
                    {
                        result = processOutput.ToString();
                    }
                    return result;
                }
            }
        }
        #endregion

        #region helper utilities for converters.

        internal static string GetProjectOutputFilePath(ProjectInfo project)
        {
            return Path.Combine(project.FullPath, project.OutFileName);
        }

        internal static string GetAdviceProblemId(string xmlData)
        {
            if (!string.IsNullOrEmpty(xmlData))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps external entities and DTDs from being fetched while
                // parsing.
                xmlDoc.XmlResolver = null;
                xmlDoc.InnerXml = xmlData;

                foreach (object child in xmlDoc.ChildNodes)
                {
                    XmlElement element = child as XmlElement;
                    if (element != null)
                    {
                        if (!string.IsNullOrEmpty(element.Name))
                        {
                            // Returns the name of the first element child of the document, the
                            // root, or an empty string.
                            return element.Name;
                        }
                    }
                }
            }
            return string.Empty;
        }

        internal static IDictionary<string, string> GetActionData(string xmlData)
        {
            IDictionary<string, string> ret = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(xmlData))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.InnerXml = xmlData;

                foreach (object child in xmlDoc.ChildNodes)
                {
                    XmlElement element = child as XmlElement;
                    if (element != null)
                    {
                        if (element.Attributes != null)
                        {
                            foreach (object attrib in element.Attributes)
                            {
                                XmlNode attribute = attrib as XmlNode;
                                if (attribute != null)
                                {
                                    string name = attribute.Name;
                                    string value = attribute.Value;
                                    
                                    // The first value for a duplicate attribute name wins.
                                    if (!ret.ContainsKey(name))
                                    {
                                        ret[name] = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        internal static bool IsValidFile(string filePath)
        {
            try
            {
				// Directories and any access failure both count as not a valid file.
				return File.Exists(filePath) && ((File.GetAttributes(filePath) & FileAttributes.Directory) != FileAttributes.Directory);
            }
            catch(Exception)
            {
            }
            return false;
        }
        #endregion
    }
}
