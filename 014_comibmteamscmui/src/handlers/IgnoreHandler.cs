/*
 * Handles the command that adds the selected sync items to the sandbox's ignore rules, either as
 * patterns picked in a dialog or as one-off rules for each file. CmdExecuted gathers relative
 * paths from the items' DTOs, builds an array of ignore rules, and hands it to an operation
 * runner. The runner calls Ignore with a progress monitor to send the rules to the filesystem
 * client, then calls RunCompleted to report any failure. CmdCanExecute enables the command only
 * when items exist and a copy file area is known.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.ui.handlers
{
    public class IgnoreHandler
    {
        private readonly DependencyObject parentControl;
        private readonly List<FileItemWrapper> fileItemWrappers;
        /// <summary>
        /// True selects the pattern dialog path; false selects the confirmed one-off rule path.
        /// </summary>
        private readonly bool addToIgnore;

        public IgnoreHandler(
            DependencyObject parentControl,
            List<FileItemWrapper> fileItemWrappers,
            bool addToIgnore)
        {
            this.parentControl = parentControl;
            this.fileItemWrappers = fileItemWrappers;
            this.addToIgnore = addToIgnore;
        }
        
        public void CmdExecuted(object sender, ExecutedRoutedEventArgs eargs)
        {
            IProgressViewer progressMonitorDialog = new ProgressMonitorDialog(parentControl, ResourceUtil.IgnoreTitleStr);
            try
            {
                string copyFileArea = SyncCache.Instance.GetCopyFileArea();

                //2 versions of valid filepaths
                //inputContent relative path to sandbox
                HashSet<string> relFilePaths = new HashSet<string>();
               
                // The HashSet removes duplicate paths, so two items with the same path produce one
                // rule; items without a DTO or path are skipped.
                foreach (var fileItemWrapper in fileItemWrappers)
                {
                    if (fileItemWrapper.DescribingDTO != null)
                    {
                        string relativePath = GetFileRelativePath(fileItemWrapper.DescribingDTO);
                        if (!string.IsNullOrEmpty(relativePath))
                        {
                            relFilePaths.Add(relativePath);
                        }
                    }
                }

                // Nothing to ignore, so the command ends before any dialog or operation starts.
                if (relFilePaths.Count == 0)
                {
                    return;
                }

                ParmsJazzIgnoreRule[] ignoreRules = new ParmsJazzIgnoreRule[0];
                if (addToIgnore)
                {
                    //find top-level folder in the sandbox
                    FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                    //resolve to osPath
                    String[] osFilePaths = new String[relFilePaths.Count];
                    int i = 0;
                    foreach (string relFilePath in relFilePaths)
                    {
                        osFilePaths[i++] = fsClient.GetOSPath(copyFileArea, relFilePath, null);
                    }
                    // Climbs from the first resolved path until its parent is the copy file area,
                    // giving the top-level folder under the sandbox; for example
                    // C:\sb\proj\src\a.cs with area C:\sb ends at C:\sb\proj.
                    String rootFilePath = osFilePaths[0];
                    while (ResilientPath.GetDirectoryName(rootFilePath) != copyFileArea)
                    {
                        rootFilePath = ResilientPath.GetDirectoryName(rootFilePath); 
                    }

                    //show ignore list
                    IgnoreListWindow ignoreWindow = new IgnoreListWindow(copyFileArea, rootFilePath, osFilePaths);
                    WPFUtil.ParentToWin32Window(ignoreWindow);
                    ignoreWindow.ShowDialog();
                    
                    // A closed window or a Cancel both leave DialogResult not true, and no rules
                    // are sent.
                    if (ignoreWindow.DialogResult == null || ignoreWindow.DialogResult == false)
                    {
                        return;
                    }

                    //start adding ignore patterns
                    var newPatterns = ignoreWindow.NewPatterns;
                    IList<string> ignoredFiles = ignoreWindow.IgnoredFiles;
                    // Builds one rule per pattern chosen in the dialog, keeping the location and
                    // scope the user picked.
                    ignoreRules = new ParmsJazzIgnoreRule[newPatterns.Count];
                    int j = 0;
                    foreach (Pattern newPattern in newPatterns)
                    {
                        ParmsJazzIgnoreRule rule = new ParmsJazzIgnoreRule();
                        rule.sandboxRoot = copyFileArea;
                        rule.directoryPath = newPattern.Location;
                        rule.scope = newPattern.Scope;
                        rule.pattern = newPattern.Name;

                        ignoreRules[j++] = rule;
                    }
                }
                else
                {
                    // The user must answer Yes to the warning; No, which is the default button,
                    // ends the command.
                    if (!ConfirmIgnoreOnce())
                        return;

                    ignoreRules = new ParmsJazzIgnoreRule[relFilePaths.Count];
                    int j = 0;
                    // Each path gets a directory-local rule that names just that file within its
                    // parent directory.
                    foreach (string filePath in relFilePaths)
                    {
                        ParmsJazzIgnoreRule rule = new ParmsJazzIgnoreRule();
                        rule.sandboxRoot = copyFileArea;
                        rule.directoryPath = ResilientPath.GetDirectoryName(filePath);
                        rule.scope = "directory-local";
                        rule.pattern = ResilientPath.GetFileName(filePath);

                        ignoreRules[j++] = rule;
                    }
                }

                OperationRunner<ParmsJazzIgnoreRule[], object> operationRunner =
                    new OperationRunner<ParmsJazzIgnoreRule[], object>(progressMonitorDialog);
                // Ignore and RunCompleted are run through the operation runner with the progress
                // dialog, so failures inside Ignore arrive in RunCompleted rather than in the
                // catch below.
                operationRunner.Run(Ignore, ignoreRules, RunCompleted);
            }
            catch (Exception e)
            {
                ExceptionHandler.Handle(ResourceUtil.IgnoreTitleStr, ResourceUtil.IgnoreFailedMessage, e);
            }

            // Marks the routed command handled only when execution reaches here, including after
            // an exception has been reported.
            eargs.Handled = true;
        }

        private bool ConfirmIgnoreOnce()
        {
            MessageBoxResult buttonClicked = MessageDialog.YesNo(ResourceUtil.IgnoreWarningTitleStr, ResourceUtil.IgnoreWarningMessage,
                MessageBoxResult.No);
            if (buttonClicked == MessageBoxResult.Yes)
            {
                return true;
            }
            return false;
        }

        private object Ignore(ParmsJazzIgnoreRule[] rules, IProgressMonitor monitor)
        {
            // Splits the work into 10 units: 2 for reading the context and 8 passed to the client
            // call.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.IgnoreProgressMessage, 10);
            try
            {
                string copyFileArea = SyncCache.Instance.GetCopyFileArea();
                //share the same repository and workspace, so get from the first one
                string repoUri = fileItemWrappers[0].RepositoryURL;
                string workspaceItemId = fileItemWrappers[0].WorkspaceId;
                monitor.Worked(2);
                // Lets a cancel request stop the operation before the rules are sent.
                ProgressMonitorUtil.CheckCancel(monitor);
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                fsClient.AddIgnorePatterns(copyFileArea, repoUri, workspaceItemId, rules, new SubProgressMonitor(monitor, 8));
            }
            finally {
                // Runs even when the client call throws, so the monitor is always closed.
                monitor.Done();
            }
            return null;
        }

        private void RunCompleted(object input, object result, bool isCancelled, Exception exception)
        {
            // A cancelled run reports nothing.
            if (isCancelled)
            {
                return;
            }

            if (exception != null)
            {
                ExceptionHandler.Handle(ResourceUtil.IgnoreTitleStr, ResourceUtil.IgnoreFailedMessage, exception);
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disables the command when there are no items or no copy file area to resolve paths
            // against.
            if (fileItemWrappers == null ||
                fileItemWrappers.Count == 0 ||
                string.IsNullOrEmpty(SyncCache.Instance.GetCopyFileArea()))
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        private String GetFileRelativePath(Object handle)
        {
            if (handle == null)
                return null;

            // Local changes carry a path, and incoming changes carry a path hint; any other type
            // gives null and is skipped by the caller.
            if (handle is LocalChangeSyncDTO)
            {
                return (handle as LocalChangeSyncDTO).Path;
            }
            if (handle is ChangeSyncDTO)
            {
                return (handle as ChangeSyncDTO).PathHint;
            }
            return null;
        }

    }
}
