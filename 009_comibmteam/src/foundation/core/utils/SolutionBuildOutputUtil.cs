/*
 * Reads build errors from the Visual Studio Error List through the DTE automation object. It
 * reshapes them into a per-file message map, lists of projects or file paths, or text for the
 * selected rows. The four collecting methods call ErrorListDisplayState.SetErrorState to show
 * errors only, walk the ErrorItems collection keeping vsBuildErrorLevelHigh items, then call
 * RestoreState to put back the user's filters. On any exception those four log a warning through
 * RTCTrace and return an empty result rather than a partial one. HasAnyErrorItemsSelected and
 * GetMessageFromSelectedElements read only the current selection and leave the filters alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.constants;
using com.ibm.team.foundation.core.data;
using System.Diagnostics;

namespace com.ibm.team.foundation.core.utils
{
    public class SolutionBuildOutputUtil
    {
        /// <summary>
        /// Saves and overrides the Error List's three visibility filters. The saved values sit in
        /// static fields, so each SetErrorState must be followed by its RestoreState before the
        /// next SetErrorState, or the first saved filters are overwritten.
        /// </summary>
        private class ErrorListDisplayState
        {
            /// <summary>
            /// These defaults equal the errors-only view that SetErrorState forces and that
            /// RestoreState falls back to.
            /// </summary>
            private static bool showErrors = true;
            private static bool showWarning = false;
            private static bool showMessages = false;

            /// <summary>
            /// Records the user's current filters, then shows errors only. A null list leaves both
            /// the window and the saved values untouched.
            /// </summary>
            public static void SetErrorState(ErrorList errorList)
            {
                if (errorList != null)
                {
                        showErrors = errorList.ShowErrors;
                        errorList.ShowErrors = true;
                        showWarning = errorList.ShowWarnings;
                        errorList.ShowWarnings = false;
                        showMessages = errorList.ShowMessages;
                        errorList.ShowMessages = false;
                }
            }

            /// <summary>
            /// Reapplies the recorded filters, then resets the fields to the errors-only defaults
            /// even for a null list. A RestoreState with no prior SetErrorState therefore leaves
            /// the window showing errors only.
            /// </summary>
            public static void RestoreState(ErrorList errorList)
            {
                if (errorList != null)
                {
                        errorList.ShowErrors = showErrors;
                        errorList.ShowWarnings = showWarning;
                        errorList.ShowMessages = showMessages;
                }
                // reset to default values
                showErrors = true;
                showWarning = false;
                showMessages = false;
            }
        }

        /// <summary>
        /// This method retrieves error messages from visual studio error list.
        /// NOTE: We cannot retreive warning tagged as message from error list, 
        /// these messages are rendered in red in MSBuild Output view.
        /// </summary>
        public static IDictionary<string, MessageInfomation> GetErrorList()
        {
            // Keyed by the error's file name; each value gathers every error-level item reported
            // for that file.
            Dictionary<string, MessageInfomation> errorList = new Dictionary<string, MessageInfomation>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                // With no DTE service, or an Application that is not a DTE2, the result stays
                // empty and the Error List is never touched.
                DTE2 application = dte != null ? dte.Application as DTE2 : null;
                if (application != null)
                {
                   ErrorList ErrorListWindow = application.ToolWindows.ErrorList;
                    // by default error window has only error messages, 
                    // however if some one has changed that
                    // set it back to default values
                    ErrorListDisplayState.SetErrorState(ErrorListWindow);
                    // Counted after SetErrorState, so the items reflect the errors-only filter.
                    int count = ErrorListWindow.ErrorItems.Count;
                    if (count > 0)
                    {
                        // ErrorItems is indexed from 1, so the loop runs from 1 through count
                        // inclusive.
                        for (int i = 1; i <= count; i++)
                        {
                            // The level is also checked per item, so warnings or messages still
                            // listed despite the filter are not collected.
                            if (ErrorListWindow.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh)
                            {
                                string fileDescription = ErrorListWindow.ErrorItems.Item(i).Description;
                                string fileName = ErrorListWindow.ErrorItems.Item(i).FileName;
                                string projectName = ErrorListWindow.ErrorItems.Item(i).Project;
                                int line = ErrorListWindow.ErrorItems.Item(i).Line;
                                int column = ErrorListWindow.ErrorItems.Item(i).Column;

                                MessageInfomation messages = null;
                                // TryGetValue leaves messages null for a new file. A null FileName
                                // makes it throw, which reaches the catch and empties the whole
                                // result.
                                errorList.TryGetValue(fileName, out messages);

                                if (messages == null)
                                {
                                    // Example: errors at a.cs 10,5, then b.cs 3,1, then a.cs 12,2
                                    // give two entries. The second a.cs error is appended to the
                                    // first entry through AddMessage.
                                    messages = new MessageInfomation(fileName, MessageInfomation.MessageType.Error, fileDescription, line, column, projectName);
                                    errorList.Add(fileName, messages);
                                }
                                else
                                {
                                    messages.AddMessage(fileDescription, line, column, MessageInfomation.MessageType.Error);
                                }
                            }
                        }
                    }

                    // restore error window state
                    ErrorListDisplayState.RestoreState(ErrorListWindow);
                }
            }
            catch (Exception ex)
            {
                // A failure midway discards what was gathered, so callers see either the full map
                // or an empty one.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error while retreiving Errors List:  " + ex.ToString());
                // clear any records that we already have created till now
                errorList.Clear();
            }
            return errorList;
        }

        /// <summary>
        /// Returns each distinct Project value among error-level items, in order of first
        /// appearance. Duplicates are dropped by a case-sensitive List.Contains check.
        /// </summary>
        public static List<string> GetProjectPathsWithErrors() 
        {
            List<string> errorProjects = new List<string>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 application = dte != null ? dte.Application as DTE2 : null;
                if (application != null)
                {
                    ErrorList ErrorListWindow = application.ToolWindows.ErrorList;

                    // by default error window has only error messages, 
                    // however if some one has changed that
                    // set it back to default values
                    ErrorListDisplayState.SetErrorState(ErrorListWindow);

                    // get total number of items displayed in the error view
                    int count = ErrorListWindow.ErrorItems.Count;

                    if (count > 0)
                    {
                        for(int i = 1; i <= count; i++)
                        {
                            if (ErrorListWindow.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh)
                            {
                                // The Project string is stored exactly as the Error List reports
                                // it, with no path normalisation.
                                string projectPath = ErrorListWindow.ErrorItems.Item(i).Project;
                                if (!errorProjects.Contains(projectPath))
                                {
                                    errorProjects.Add(projectPath);
                                }
                            }
                        }
                    }
                    
                    // restore error window state
                    ErrorListDisplayState.RestoreState(ErrorListWindow);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error while retreiving Errors List:  " + ex.ToString());
                // clear any records that we already have created till now
                errorProjects.Clear();
            }
            return errorProjects;
        }

        /// <summary>
        /// For each project, picks the file of its first error-level item that has a non-empty file
        /// name, and returns only those file paths.
        /// </summary>
        public static List<string> GetOneFileErrorPerProject()
        {
            List<string> errors = new List<string>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 application = dte != null ? dte.Application as DTE2 : null;
  
                // <projectPath, FilePath>
                IDictionary<string, string> errorList = new Dictionary<string, string>(1);
                if (application != null)
                {
                    ErrorList ErrorListWindow = application.ToolWindows.ErrorList;

                    // by default error window has only error messages, 
                    // however if some one has changed that
                    // set it back to default values
                    ErrorListDisplayState.SetErrorState(ErrorListWindow);

                    int count = ErrorListWindow.ErrorItems.Count;
                    if (count > 0)
                    {
                        for (int i = 1; i <= count; i++)
                        {
                            string projectPath = ErrorListWindow.ErrorItems.Item(i).Project;
                            string filePath = ErrorListWindow.ErrorItems.Item(i).FileName;
                            // Example: the error rows (P1, a.cs), (P1, b.cs), (P2, empty name),
                            // (P2, c.cs) map P1 to a.cs and P2 to c.cs, so the result is a.cs and
                            // c.cs. A null project name makes ContainsKey throw, and the catch
                            // then empties the result.
                            if (ErrorListWindow.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh &&
                                                            !errorList.ContainsKey(projectPath) && !string.IsNullOrEmpty(filePath))
                            {
                                errorList.Add(projectPath, filePath);
                            }
                        }

                        if (errorList.Count > 0)
                        {
                            // The project keys are dropped; only one file path per project reaches
                            // the caller.
                            errors.AddRange(errorList.Values);
                        }
                    }

                    // restore error window state
                    ErrorListDisplayState.RestoreState(ErrorListWindow);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error while retreiving Errors List:  " + ex.ToString());
                // clear any records that we already have created till now
                errors.Clear();
            }
            return errors;
        }

        /// <summary>
        /// Get a list of file paths for files that have build errors.
        /// </summary>
        public static List<string> GetFilePathsWithErrors(int? maxCount)
        {
            // A null maxCount scans every row. Otherwise only rows 1 to maxCount are scanned, so
            // fewer paths than maxCount can come back.
            List<string> errorFiles = new List<string>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 application = dte != null ? dte.Application as DTE2 : null;
                if (application != null)
                {
                    ErrorList errorListWindow = application.ToolWindows.ErrorList;

                    // by default error window has only error messages, 
                    // however if some one has changed that
                    // set it back to default values
                    ErrorListDisplayState.SetErrorState(errorListWindow);

                    // get total number of items displayed in the error view
                    int count = errorListWindow.ErrorItems.Count;
                    // The filters are restored before this early return too, since it skips the
                    // RestoreState call at the end.
                    if (count == 0)
                    {
                        ErrorListDisplayState.RestoreState(errorListWindow);
                        return errorFiles;
                    }
                    
                    if (maxCount == null)
                    {
                        for (int i = 1; i <= count; i++)
                        {
                            if (errorListWindow.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh && !string.IsNullOrEmpty(errorListWindow.ErrorItems.Item(i).FileName))
                            {
                                // GetFullPath turns relative names into absolute ones against the
                                // current directory, so one file reported two ways becomes a
                                // single entry. The Contains check is case-sensitive, so paths
                                // that differ only in case are both kept.
                                string filePath = Path.GetFullPath(errorListWindow.ErrorItems.Item(i).FileName);
                                if (!errorFiles.Contains(filePath))
                                {
                                    errorFiles.Add(filePath);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 1; i <= count && i <= maxCount; i++)
                        {
                            if (errorListWindow.ErrorItems.Item(i).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh && !string.IsNullOrEmpty(errorListWindow.ErrorItems.Item(i).FileName))
                            {
                                // Like the unlimited branch, rows with an empty FileName are
                                // skipped here.
                                string filePath = Path.GetFullPath(errorListWindow.ErrorItems.Item(i).FileName);
                                if (!errorFiles.Contains(filePath))
                                {
                                    errorFiles.Add(filePath);
                                }
                            }
                        }
                    }

                    // restore error window state
                    ErrorListDisplayState.RestoreState(errorListWindow);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error while retreiving Errors List:  " + ex.ToString());
                // clear any records that we already have created till now
                errorFiles.Clear();
            }
            return errorFiles;
        }

        /// <summary>
        /// Returns true only when SelectedItems comes back as a non-empty object array. Any other
        /// shape, a missing window or a failure gives false.
        /// </summary>
        public static bool HasAnyErrorItemsSelected()
        {
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 application = dte != null ? dte.Application as DTE2 : null;
                if (application != null)
                {
                    ErrorList ErrorListWindow = application.ToolWindows.ErrorList;

                    // get selected items from error list
                    if (ErrorListWindow != null && ErrorListWindow.SelectedItems != null)
                    {
                        // The as cast yields null for anything that is not an object array, which
                        // reads as no selection.
                        object[] items = ErrorListWindow.SelectedItems as object[];
                        return items != null && items.Length > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error while retreiving selected items from error list:  " + ex);
            }

            return false;
        }

        /// <summary>
        /// This method retrieves error messages from visual studio error list view selected items.
        /// </summary>
        public static void GetMessageFromSelectedElements(out string errorDescription, out string projectList)
        {
            // Both outputs are assigned first, so they hold empty strings even if the DTE lookup
            // fails.
            errorDescription = projectList = string.Empty;
            StringBuilder description = new StringBuilder();
            StringBuilder projectListBuilder = new StringBuilder();

            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 application = dte != null ? dte.Application as DTE2 : null;
                if (application != null)
                {
                    ErrorList ErrorListWindow = application.ToolWindows.ErrorList;

                    // get selected items from error list
                    if (ErrorListWindow != null && ErrorListWindow.SelectedItems != null)
                    {
                        object[] items = ErrorListWindow.SelectedItems as object[];
                        // If SelectedItems is not an object array, items is null and Length
                        // throws; the catch then leaves both outputs empty.
                        List<string> cachedProjectList = new List<string>(items.Length);

                        foreach (object obj in items)
                        {
                            ErrorItem item = obj as ErrorItem;
                            
                            if (item != null)
                            {
                                // GetProjectName yields the text before the last backslash of the
                                // item's Project, and that value is what gets listed and checked
                                // for duplicates.
                                string projectName = GetProjectName(item.Project);
                                if (!cachedProjectList.Contains(projectName))
                                {
                                    cachedProjectList.Add(projectName);
                                    // Each new project adds a leading space and a trailing comma,
                                    // so P1 then P2 builds " P1, P2,".
                                    projectListBuilder.Append(string.Format(" {0},", projectName));
                                }

                                // Builds one tab-separated row per selected item: description,
                                // bare file name, line, column and the project value from above,
                                // ended by a newline.
                                description.Append(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\n", item.Description, GetFileName(item.FileName), item.Line, item.Column, projectName));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the list-collecting methods, rows appended before a failure are kept and
                // returned.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error while retreiving selected items from error list:  " + ex);
            }

            errorDescription = description.ToString();
            if (projectListBuilder.Length > 0)
            {
                // Drops only the trailing comma, so " P1, P2," becomes " P1, P2" and keeps its
                // leading space.
                projectList = projectListBuilder.ToString(0, projectListBuilder.Length - 1);
            }
        }

        /// <summary>
        /// Returns the text after the last backslash, so C:\src\a.cs gives a.cs. A name with no
        /// backslash comes back unchanged, and null gives an empty string.
        /// </summary>
        private static string GetFileName(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && filePath.IndexOf('\\') != -1)
            {
                return filePath.Substring(filePath.LastIndexOf("\\") + 1);
            }
            return filePath ?? string.Empty;
        }

        /// <summary>
        /// Returns the text before the last backslash, so C:\src\App\App.csproj gives C:\src\App.
        /// Input with no backslash is returned unchanged, and null returns an empty string.
        /// </summary>
        private static string GetProjectName(string projectPath)
        {
            if (!string.IsNullOrEmpty(projectPath) && projectPath.IndexOf('\\') != -1)
            {
                return projectPath.Substring(0, projectPath.LastIndexOf("\\"));
            }
            return projectPath ?? string.Empty;
        }
    }
}
