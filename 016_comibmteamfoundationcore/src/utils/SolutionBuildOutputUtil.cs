/*
 * Reads the Visual Studio Error List through the automation object (DTE2) and turns its entries
 * into lookup structures: per-file error messages, project names, one file per project, distinct
 * file paths, and text for the selected rows. Each reader resolves DTE2 from the global service
 * provider, calls ErrorListDisplayState.SetErrorState so the window shows errors only, walks
 * ErrorItems by 1-based index keeping only vsBuildErrorLevelHigh entries, then calls RestoreState
 * to put back the user's filter choices. The nested class keeps those choices in static fields, so
 * SetErrorState and RestoreState must be called as a pair around each read. On any exception the
 * readers trace a warning and return an empty result rather than a partial one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EnvDTE;
using EnvDTE80;
using System.IO;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.data;
using System.Diagnostics;
using System.ComponentModel.Design;

namespace com.ibm.team.foundation.core.utils
{
    /// <summary>
    /// Utility class for retrieving build output
    /// </summary>
    public class SolutionBuildOutputUtil
    {
        /// <summary>
        /// Remembers the Error List filter toggles across one read; the fields are static, so only
        /// one saved state exists at a time.
        /// </summary>
        private class ErrorListDisplayState
        {
            static bool showErrors;
            static bool showWarning;
            static bool showMessages;

            /// <summary>
            /// Defaults mirror the errors-only view that SetErrorState applies, so RestoreState
            /// without a prior save leaves errors shown and warnings and messages hidden.
            /// </summary>
            static ErrorListDisplayState()
            {
                showErrors = true;
                showWarning = false;
                showMessages = false; ;
            }

            /// <summary>
            /// Saves each current toggle before overwriting it, so the window shows errors only
            /// while items are read; a null list leaves both the window and the saved values
            /// untouched.
            /// </summary>
            public static void SetErrorState(ErrorList errorList)
            {
                if (null != errorList)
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
            /// Writes the saved toggles back, then resets the fields to their defaults so a later
            /// read cannot restore stale values.
            /// </summary>
            public static void RestoreState(ErrorList errorList)
            {
                if (null != errorList)
                {
                    errorList.ShowErrors = showErrors;
                    errorList.ShowWarnings = showWarning;
                    errorList.ShowMessages = showMessages;
                }
                showErrors = true;
                showWarning = false;
                showMessages = false; ;
            }

        }
        /// <summary>
        /// Retreives the errors from Build Output and Error List wondow. 
        /// </summary>
        /// <returns>errors in the form of filepath, MessageInfomation</returns>
        public static IDictionary<string, MessageInfomation> GetErrorList()
        {
            // Keyed by the file name as reported by the Error List, so every error in one file
            // ends up in a single MessageInfomation.
            IDictionary<string, MessageInfomation> errorDetailsDictionary = new Dictionary<string, MessageInfomation>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 dte2 = null;
                if (dte != null)
                {
                    dte2 = dte.Application as DTE2;
                }

                if (null != dte2)
                {
                    // Get the error list window
                    ErrorList errorList = dte2.ToolWindows.ErrorList;
                    // Switches the window to errors only before ErrorItems is read; the ErrorLevel
                    // test below still filters each item.
                    ErrorListDisplayState.SetErrorState(errorList);
                    // Get the count of errors excluding Info
                    int count = errorList.ErrorItems.Count;
                    // ErrorItems is a COM collection indexed from 1 to Count inclusive, so the
                    // loop starts at 1.
                    if (0 != count)
                    {
                        // Walk the tasks
                        for (int itemIndex = 1; itemIndex <= count; itemIndex++)
                        {
                            if (errorList.ErrorItems.Item(itemIndex).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh) // errors only
                            {
                                string msgDescription = errorList.ErrorItems.Item(itemIndex).Description;
                                string fileName = errorList.ErrorItems.Item(itemIndex).FileName;
                                string projectName = errorList.ErrorItems.Item(itemIndex).Project;
                                int line = errorList.ErrorItems.Item(itemIndex).Line;
                                int column = errorList.ErrorItems.Item(itemIndex).Column;
                                MessageInfomation info = null;
                                // The first error for a file creates its entry and fixes its
                                // project name; later errors for the same file are appended
                                // through AddMessage with their own line and column.
                                errorDetailsDictionary.TryGetValue(fileName, out info);
                                if (null == info)
                                {
                                    info = new MessageInfomation(fileName, MessageInfomation.MessageType.ERROR,
                                        msgDescription, line, column, projectName);
                                    errorDetailsDictionary.Add(fileName, info);
                                }
                                else
                                {
                                    info.AddMessage(msgDescription, line, column,
                                        MessageInfomation.MessageType.ERROR);
                                }
                            }
                        }
                    }
                    // Not reached when an exception is thrown above, so the filters stay in their
                    // errors-only state in that case.
                    ErrorListDisplayState.RestoreState(errorList);
                }
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning,
                    "Error while retreiving Errors List:  " + exception.ToString());
                // Drops any entries gathered before the failure so callers get either a full
                // result or an empty one.
                errorDetailsDictionary.Clear();
            }
            return errorDetailsDictionary;
        }
        /// <summary>
        /// Retreives the projects having errors in the Error List wondow. 
        /// </summary>
        /// <returns>names of the projects with errors</returns>
        public static List<string> GetProjectPathsWithErrors()
        {
            // Holds the Project value of each error item; despite the list's name, entries are
            // whatever the Error List reports, without path conversion.
            List<string> projectPathList = new List<string>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 dte2 = null;
                if (dte != null)
                {
                    dte2 = dte.Application as DTE2;
                }

                if (null != dte2)
                {
                    // Get the error list window
                    ErrorList errorList = dte2.ToolWindows.ErrorList;
                    ErrorListDisplayState.SetErrorState(errorList);
                    // Get the count of errors excluding Info
                    int count = errorList.ErrorItems.Count;
                    if (0 != count)
                    {
                        // Walk the tasks
                        for (int itemIndex = 1; itemIndex <= count; itemIndex++)
                        {
                            if (errorList.ErrorItems.Item(itemIndex).ErrorLevel
                                == vsBuildErrorLevel.vsBuildErrorLevelHigh) // errors only
                            {
                                string projectName = errorList.ErrorItems.Item(itemIndex).Project;
                                // Linear Contains keeps each project once, in the order its first
                                // error appears.
                                if (!projectPathList.Contains(projectName))
                                {
                                    projectPathList.Add(projectName);
                                }
                            }
                        }
                    }
                    ErrorListDisplayState.RestoreState(errorList);
                }
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning,
                    "Error while retreiving Errors List:  " + exception.ToString());
                projectPathList.Clear();
            }
            return projectPathList;
        }

        /// <summary>
        /// Returns one file path per project that has an error: the file of the first error seen in
        /// that project that names a file.
        /// </summary>
        public static List<string> GetOneFileErrorPerProject()
        {
            List<string> projectPathList = new List<string>(1);

            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 dte2 = null;

                if (dte != null)
                {
                    dte2 = dte.Application as DTE2;
                }

                // Keyed by project name, so once a project has a file any further errors in it are
                // skipped.
                IDictionary<string, string> mapFileToProject = new Dictionary<string, string>(1);                
                if (null != dte2)
                {
                    // Get the error list window
                    ErrorList errorList = dte2.ToolWindows.ErrorList;
                    ErrorListDisplayState.SetErrorState(errorList);
                    // Get the count of errors excluding Info
                    int count = errorList.ErrorItems.Count;
                    if (0 != count)
                    {
                        // Walk the tasks
                        for (int itemIndex = 1; itemIndex <= count; itemIndex++)
                        {
                            string projectName = errorList.ErrorItems.Item(itemIndex).Project;
                            string fileName = errorList.ErrorItems.Item(itemIndex).FileName;
                            // Items without a file name do not claim the project's slot, so a
                            // later error in that project with a file can still be chosen.
                            if (errorList.ErrorItems.Item(itemIndex).ErrorLevel
                                == vsBuildErrorLevel.vsBuildErrorLevelHigh // errors only
                                 && !mapFileToProject.ContainsKey(projectName) && !string.IsNullOrEmpty(fileName))
                            {
                                mapFileToProject.Add(projectName, fileName);
                            }

                        }

                        if(mapFileToProject.Count > 0)
                        {
                            // Returns only the file names; the project keys are not part of the
                            // result.
                            projectPathList.AddRange(mapFileToProject.Values);
                        }
                    }
                    ErrorListDisplayState.RestoreState(errorList);
                }

            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning,
                    "Error while retreiving Errors List:  " + exception.ToString());
                projectPathList.Clear();
            }
            return projectPathList;
        }

        /// <summary>
        /// Returns distinct full paths of files with errors; a null maxCount scans every item,
        /// otherwise only the first maxCount items are looked at.
        /// </summary>
        public static List<string> GetFilePathsWithErrors(int? maxCount)
        {
            List<string> retVal = new List<string>(1);
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 dte2 = null;

                if (dte != null)
                {
                    dte2 = dte.Application as DTE2;
                }

                if (null != dte2)
                {
                    // Get the error list window
                    ErrorList errorList = dte2.ToolWindows.ErrorList;
                    ErrorListDisplayState.SetErrorState(errorList);
                    // Get the count of errors excluding Info
                    int count = errorList.ErrorItems.Count;
                    // Restores the filters before the early return, since the common RestoreState
                    // call further down is skipped by it.
                    if (0 == count)
                    {
                        ErrorListDisplayState.RestoreState(errorList);
                        return retVal;
                    }
                    if (null == maxCount)
                    {
                        // Walk the tasks
                        for (int itemIndex = 1; itemIndex <= count; itemIndex++)
                       {
                            if (errorList.ErrorItems.Item(itemIndex).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh && !string.IsNullOrEmpty(errorList.ErrorItems.Item(itemIndex).FileName)) // errors with a file only
                            {
                                // GetFullPath normalizes the path so the same file reported in
                                // different forms is added only once.
                                string fileName = System.IO.Path.GetFullPath(errorList.ErrorItems.Item(itemIndex).FileName);
                                if (!retVal.Contains(fileName))
                                {
                                    retVal.Add(fileName);
                                }
                            }
                        }
                    }
                    else
                    {
                        // maxCount limits how many items are examined, not how many paths are
                        // returned: with maxCount 3 and 10 items, only items 1 to 3 are checked,
                        // so warnings or file-less errors among them give fewer than 3 paths.
                        for (int itemIndex = 1; itemIndex <= count && itemIndex <= maxCount; itemIndex++)
                        {
                            if (errorList.ErrorItems.Item(itemIndex).ErrorLevel == vsBuildErrorLevel.vsBuildErrorLevelHigh && !string.IsNullOrEmpty(errorList.ErrorItems.Item(itemIndex).FileName)) // errors with a file only
                            {
                                string fileName = System.IO.Path.GetFullPath(errorList.ErrorItems.Item(itemIndex).FileName);
                                if (!retVal.Contains(fileName))
                                {
                                    retVal.Add(fileName);
                                }
                            }
                        }
                    }
                    ErrorListDisplayState.RestoreState(errorList);
                }
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning,
                    "Error while retreiving Errors List:  " + exception.ToString());
                retVal.Clear();
            }

            return retVal;
        }

        /// <summary>
        /// Checks if any errors are selected in the Error List window
        /// </summary>
        /// <returns>true if there is atleast one item from the Error List is selected</returns>
        public static bool HasAnyErrorItemsSelected()
        {
            // Reads only the current selection, so the display filters are not changed here.
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 dte2 = null;

                if (dte != null)
                {
                    dte2 = dte.Application as DTE2;
                }

                if (null != dte2)
                {
                    // Get the error list window
                    ErrorList errorList = dte2.ToolWindows.ErrorList;
                    if (null != errorList && null != errorList.SelectedItems)
                    {
                        // A non-null selection that is not an object array also gives false.
                        object[] selectedRows = errorList.SelectedItems as object[];
                        return null != selectedRows && selectedRows.Length > 0;
                    }
                }
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning,
                    "Error while retreiving selected items from error list:  " + exception);
            }
            return false;
        }

        /// <summary>
        /// Gets items selected from Error List
        /// </summary>
        /// <param name="errorDescription">Description of Error List Items</param>
        /// <param name="projectList">project Names of Error List items</param>
        public static void GetMessageFromSelectedElements(out string errorDescription, out string projectList)
        {
            // Both outputs start empty so they are defined even if the Error List cannot be
            // reached.
            errorDescription = projectList = string.Empty;
            StringBuilder msgBuilder = new StringBuilder();
            // this should be kept outside the loop as the number of projects would be less than the 
            // number of error items and so the amount of data copied would be lesser this way.
            StringBuilder projectBuilder = new StringBuilder();
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                DTE2 dte2 = null;

                if (dte != null)
                {
                    dte2 = dte.Application as DTE2;
                }

                if (null != dte2)
                {
                    // Get the error list window
                    ErrorList errorList = dte2.ToolWindows.ErrorList;
                    if (null != errorList && null != errorList.SelectedItems)
                    {
                        object[] selectedRows = errorList.SelectedItems as object[];
                        List<string> projects = new List<string>(selectedRows.Length);
                        foreach (object row in selectedRows)
                        {
                            ErrorItem errorItem = row as ErrorItem;
                            if (null != errorItem)
                            {
                                // The value shown as the project is the Project string cut at its
                                // last backslash, and it is used both for de-duplication and in
                                // each message line.
                                string projectName = GetProjectName(errorItem.Project);
                                if (!projects.Contains(projectName))
                                {
                                    projects.Add(projectName);
                                    // Each new project is appended as " name," so the trailing
                                    // comma can be cut off once after the loop.
                                    projectBuilder.Append(String.Format(" {0},", projectName));
                                }

                                // One line per selected row: description, bare file name, line,
                                // column and project, separated by tabs and ending in a newline;
                                // rows that are not ErrorItem are skipped.
                                msgBuilder.Append(String.Format("{0}\t{1}\t{2}\t{3}\t{4}\n",
                                    errorItem.Description, 
                                    GetFileName(errorItem.FileName), errorItem.Line, errorItem.Column, projectName));
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                RTCTrace.Msg(TraceLevel.Warning,
                    "Error while retreiving selected items from error list:  " + exception);
            }

            // Assigned after the try block, so rows formatted before an exception are still
            // returned.
            errorDescription = msgBuilder.ToString();
            if (projectBuilder.Length > 0)
            {
                // Drops the final comma: projects A and B give " A, B," and the output becomes "
                // A, B", keeping the leading space.
                projectList = projectBuilder.ToString(0, projectBuilder.Length - 1);
            }
        }

        /// <summary>
        /// Returns the text after the last backslash, so "C:\src\App\Form.cs" gives "Form.cs"; text
        /// without a backslash is returned as is and null becomes empty.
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
        /// Returns the text before the last backslash, so "C:\src\App\App.csproj" gives
        /// "C:\src\App"; text without a backslash is returned unchanged and null becomes empty.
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
