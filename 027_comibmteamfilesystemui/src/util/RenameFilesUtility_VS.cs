/*
 * Renames a file or folder in a sandbox after asking the user for the new name. RenameFileOrFolder
 * shows the input dialog and refuses top-level folder renames while a solution is open. It then
 * hands a RenameFileParms to an OperationRunner, which runs RunOperation under a progress dialog
 * and calls RunCompleted with the outcome. RunOperation renames top-level folders in the
 * repository after checking their sharing component for unresolved changes, and renames other
 * paths through the client's Rename. RunCompleted turns failures into a check-in prompt, a dialog
 * listing the server's detail messages, or the generic exception handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.service.cli;


namespace com.ibm.team.filesystem.ui.util
{
    public class RenameFilesUtility_VS
    {
        /// <summary>
        /// Carries the sandbox, the old absolute path and the new base name from the UI thread into
        /// RunOperation and RunCompleted.
        /// </summary>
        public class RenameFileParms
        {
            public string Sandbox { get; set; }
            public string NewName { get; set; }
            public string OldFullPath { get; set; }
        }

        /// <summary>
        /// Holds the "-message" strings gathered from a server error's "-children" array, for
        /// display as separate detail lines.
        /// </summary>
        private class RenameExceptionDetails
        {
            public List<string> Details { get; private set; }

            public RenameExceptionDetails(List<string> details)
            {
                Details = details;
            }
        }

        /// <summary>
        /// Thrown by RunOperation purely as a marker. RunCompleted recognizes its type and shows a
        /// check-in prompt instead of an error.
        /// </summary>
        private class UnresolvedChangesInFolderToRenameException : Exception
        {
            // Empty exception
        }

        /// <summary>
        /// This function initiates a rename of the specified item based on target type. 
        /// 
        /// A file or a nested folder is renamed in the sandbox. If the target is a top-level folder, 
        /// the folder is renamed directly in the repository.
        /// </summary> 
        public static void RenameFileOrFolder(string sandbox, string path, bool isFolder)
        {
            string title = isFolder ? FileSystemUILibraryConstants.RenameFolderTitle
                           : FileSystemUILibraryConstants.RenameFileTitle;

            string baseName = ResilientPath.GetFileName(path);
            InputDialog inputDlg = new InputDialog(null, title, FileSystemUILibraryConstants.NewNameMessage, baseName);
            WPFUtil.ShowModalDialog(inputDlg);
            // A null or empty name ends the method without renaming and without starting the
            // runner.
            if (!String.IsNullOrEmpty(inputDlg.Result))
            {
                string newName = inputDlg.Result;
                if (SandboxUtil.IsTopLevelFolder(path))
                {
                    // Only allow a top-level folder rename if the solution in VS is closed.
                    string solutionFile = ScmUtil.GetSolutionFile();
                    // Any open solution file blocks the rename; the user is told to close it and
                    // nothing else runs.
                    if (!String.IsNullOrEmpty(solutionFile))
                    {
                        MessageDialog.Info(FileSystemUILibraryConstants.RenameInRepository, FileSystemUILibraryConstants.CloseSolutionMessage);
                        return;
                    }
                }

                IProgressViewer progressDlg = new ProgressMonitorDialog(null, String.Format(FileSystemUILibraryConstants.RenameInRepositoryMessage, baseName, newName));
                OperationRunner<RenameFileParms, object> runner = new OperationRunner<RenameFileParms, object>(progressDlg);
                RenameFileParms parms = new RenameFileParms
                {
                    Sandbox = sandbox,
                    NewName = inputDlg.Result,
                    OldFullPath = path,
                };
                // RunOperation is the background work and RunCompleted the callback; RunCompleted
                // receives cancellation and any exception through its arguments.
                runner.Run(RunOperation, parms, RunCompleted);
            }
        }

        public static object RunOperation(RenameFileParms parms, IProgressMonitor monitor)
        {
            try
            {
                string baseName = ResilientPath.GetFileName(parms.OldFullPath);
                // The monitor budget is 100 units. Both paths report 90: 10 + 20 + 50 + 10 for a
                // top-level folder, or 10 + 70 + 10 for anything else. Done closes the monitor.
                monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(FileSystemUILibraryConstants.RenameInRepositoryMessage, baseName, parms.NewName), 100);
                monitor.Worked(10);

                DirectoryInfo parentDir = Directory.GetParent(parms.OldFullPath);
                // The new path keeps the old parent directory and swaps only the name. It is used
                // only in the local Rename branch.
                string newFullPath = ResilientPath.Combine(parentDir.FullName, parms.NewName);

                if (SandboxUtil.IsTopLevelFolder(parms.OldFullPath))
                {
                    ResourcePropertiesDTO resourceDto = FilesystemClient.DefaultInstance.GetResourceProperties(parms.Sandbox, parms.OldFullPath, false, new SubProgressMonitor(monitor, 20));
                    // The check happens before RenameInRepository, so a component with unresolved
                    // changes is never renamed in the repository.
                    if (SharingComponentHasUnresolvedChanges(resourceDto))
                    {
                        throw new UnresolvedChangesInFolderToRenameException();
                    }

                    FilesystemClient.DefaultInstance.RenameInRepository(parms.Sandbox, resourceDto, parms.NewName, baseName, new SubProgressMonitor(monitor, 50));

                }
                else
                {
                    FilesystemClient.DefaultInstance.Rename(parms.Sandbox, parms.OldFullPath, newFullPath, new SubProgressMonitor(monitor, 70));
                }

                return null;
            }
            finally
            {
                // Runs after success and after exceptions alike, so the progress dialog always
                // completes while the exception still reaches RunCompleted.
                monitor.Worked(10);
                monitor.Done();
            }
        }

        private static void RunCompleted(RenameFileParms parms, object result, bool isCancelled, Exception error)
        {
            // Success needs no action. Cancellation without an error skips the type checks and
            // reaches the generic handler with a null error.
            if (isCancelled || error != null)
            {
                if (error != null)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Error renaming file or folder " + error);

                    if ((error is UnresolvedChangesInFolderToRenameException))
                    {
                        RTCTrace.Msg(TraceLevel.Info, "The top level folder being renamed has unresolved changes. Prompt the user to checkin.");
                        MessageDialog.Info(FileSystemUILibraryConstants.RenameInRepository, FileSystemUILibraryConstants.PromptForCheckin);
                        return;
                    }
                    else if (error is TeamRepositoryException)
                    {
                        TeamRepositoryException teamError = (error as TeamRepositoryException);
                        // If ErrorStatusData is not a JSONObject, the cast yields null and parsing
                        // returns null, so the generic handler is used.
                        RenameExceptionDetails details = ParseExceptionForDetails(teamError.ErrorStatusData as com.ibm.team.foundation.json.JSONObject);
                        if (details != null)
                        {                            
                            DetailedMultipleMessageDialog dlg = new DetailedMultipleMessageDialog(null, FileSystemUILibraryConstants.RenameInRepositoryFailedTitle, error.Message,
                                                               details.Details.ToArray(), SystemIcons.Error, BasicMessageDialog.OK_Cancel, MessageBoxResult.OK);
                            WPFUtil.ShowModalDialog(dlg);
                            return;
                        }
                    }
                }

                // Reached on cancellation, on non-repository errors, and on repository errors that
                // carry no detail children.
                string errorMessage = String.Format(FileSystemUILibraryConstants.RenameInRepositoryFailedMessage, parms.OldFullPath, parms.NewName);
                ExceptionHandler.Handle(null, FileSystemUILibraryConstants.RenameInRepositoryFailedTitle, errorMessage, error);
            }
        }

        /// <summary>
        /// Returns true only when the resource is shared, has a share with a non-empty component
        /// id, and PendingChangesUtil reports unresolved changes for that component.
        /// </summary>
        private static bool SharingComponentHasUnresolvedChanges(ResourcePropertiesDTO resourceDto)
        {
            if (resourceDto != null && resourceDto.Shared)
            {
                com.ibm.team.filesystem.rest.client.core.ShareDTO share = resourceDto.Share;
                if (share != null)
                {
                    string componentItemId = share.ComponentItemId;
                    if (String.IsNullOrEmpty(componentItemId))
                    {
                        return false;
                    }

                    return PendingChangesUtil.ComponentHasUnresolvedChanges(componentItemId);
                }
            }

            return false;
        }

        /// <summary>
        /// Collects each child's non-empty "-message" into the details list. For example, children
        /// [{"-message":"a"},{}] give ["a"]. A non-empty children array always produces a result,
        /// even if no messages survive. Any exception while reading is logged and yields null,
        /// which sends RunCompleted to the generic handler.
        /// </summary>
        private static RenameExceptionDetails ParseExceptionForDetails(JSONObject errorData)
        {
            try
            {
                if (errorData != null)
                {
                    JSONArray childArray = errorData.Get("-children") as JSONArray;
                    if (childArray != null && childArray.Count > 0)
                    {
                        List<string> details = new List<string>(childArray.Count);
                        foreach (JSONObject errorChild in childArray)
                        {
                            if (errorChild != null)
                            {
                                string message = errorChild.Get("-message") as string;
                                if (!String.IsNullOrEmpty(message))
                                {
                                    details.Add(message);
                                }
                            }
                        }

                        return new RenameExceptionDetails(details);
                    }
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Info, "Failed to parse rename in repository exception. Won't be able to show any detailed information: " + ex);
            }

            return null;
        }        
    }
}
