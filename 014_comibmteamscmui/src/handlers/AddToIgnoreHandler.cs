/*
 * Adds the selected local files to the sandbox's ignore rules once the user confirms. CmdExecuted
 * asks a Yes/No question that defaults to No, then runs AddToIgnore through an OperationRunner
 * that is tied to a progress dialog. AddToIgnore gathers the distinct relative paths from each
 * wrapper's describing DTO. It turns each path into one rule made of a directory and a file name
 * under the copy file area, and sends all the rules in a single AddIgnorePatterns call.
 * RunCompleted reports failures unless the run was cancelled, and CmdCanExecute enables the
 * command only for a non-empty selection with a known copy file area.
 */
using System;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using System.Collections.Generic;
using com.ibm.team.filesystem.common.wrappers;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.io;
using com.ibm.team.filesystem.client.rest.parameters;

namespace com.ibm.team.scm.ui.handlers
{
    public class AddToIgnoreHandler 
    {
        /// <summary>
        /// The first wrapper alone supplies the repository URL and workspace id for every rule, so
        /// the whole list must come from one workspace; the menu contribution binds this handler
        /// only in that case.
        /// </summary>
        private readonly List<FileItemWrapper> fileItemWrappers;
        private readonly DependencyObject parentControl;

        public AddToIgnoreHandler(DependencyObject parentControl, List<FileItemWrapper> fileItemWrappers)
        {
			this.parentControl = parentControl;
            this.fileItemWrappers = fileItemWrappers;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs eargs)
        {
            IProgressViewer progressViewer =  new ProgressMonitorDialog(parentControl, ResourceUtil.IgnoreTitleStr);
            try {
                // Declining returns before any operation is created, so nothing is sent to the
                // server.
                if (!ConfirmIgnoreOnce())
                {
                    return;
                }
                OperationRunner<object, object> runner = new OperationRunner<object, object>(progressViewer);
                // AddToIgnore runs with a null input, and its cancellation or exception reaches
                // RunCompleted; errors raised while setting up the run fall to the catch below.
                runner.Run(this.AddToIgnore, null, this.RunCompleted);
            }
            catch(Exception e) {
                ExceptionHandler.Handle(ResourceUtil.IgnoreTitleStr, ResourceUtil.IgnoreFailedMessage, e);
            }
    		eargs.Handled = true;
        }

        private bool ConfirmIgnoreOnce()
        {        
            MessageBoxResult result = MessageDialog.YesNo(ResourceUtil.IgnoreWarningTitleStr, ResourceUtil.IgnoreWarningMessage , MessageBoxResult.No);
            if(result == MessageBoxResult.Yes) {
                return true;
            }
            return false;
        }

        private Object AddToIgnore(Object obj, IProgressMonitor monitor)
        {
            // The work is 10 units: 2 for collecting paths and 8 handed to the server call through
            // the SubProgressMonitor.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ResourceUtil.IgnoreProgressMessage, 10);

            try
            {
                String sandboxRoot =  SyncCache.Instance.GetCopyFileArea();

                // The set drops duplicates, so two wrappers that both report "src/a.log" yield a
                // single rule.
                HashSet<String> fileRelativePathSet = new HashSet<String>();
                foreach (FileItemWrapper fileItemWrapper in fileItemWrappers)
                {
                    if (fileItemWrapper.DescribingDTO != null)
                    {
                        String path =  GetFileRelativePath(fileItemWrapper.DescribingDTO);
                        if (!String.IsNullOrEmpty(path))
                        {
                            fileRelativePathSet.Add(path);
                        }
                    }
                }

                // When no wrapper gives a usable path, the method returns without contacting the
                // server; the finally block still calls Done.
                if (fileRelativePathSet.Count == 0)
                {
                    return null;
                }
                
                String repoURI =  fileItemWrappers[0].RepositoryURL;
                String workspaceUUID =  fileItemWrappers[0].WorkspaceId;

                monitor.Worked(2);

                // Cancellation is checked here so that a cancel stops the run before the server
                // call.
                ProgressMonitorUtil.CheckCancel(monitor);

                FilesystemClient client = FilesystemClient.DefaultInstance;

                ParmsJazzIgnoreRule[] ignoreRules = new ParmsJazzIgnoreRule[fileRelativePathSet.Count];
                int i = 0;
                foreach (String fileRelativePath in fileRelativePathSet)
                {
                    ParmsJazzIgnoreRule ignoreRule = new ParmsJazzIgnoreRule();
                    ignoreRule.sandboxRoot = sandboxRoot;
                    // For "src/build/out.log" the rule gets directoryPath "src/build" and pattern
                    // "out.log", scoped to that directory.
                    ignoreRule.directoryPath = ResilientPath.GetDirectoryName(fileRelativePath);
                    ignoreRule.scope = "directory-local";
                    ignoreRule.pattern = ResilientPath.GetFileName(fileRelativePath);
                    ignoreRules[i++] = ignoreRule;
                }
                client.AddIgnorePatterns(sandboxRoot, repoURI, workspaceUUID, ignoreRules,
                    new SubProgressMonitor(monitor, 8));

            }
            finally
            {
                // Done runs on the early return, on the normal path and when an exception is
                // thrown.
                monitor.Done();
            }
            return null;
        }

        private void RunCompleted(Object input, Object result, bool isCancelled, Exception exception)
        {
            // A cancelled run is silent even if an exception was also passed in.
            if(isCancelled) {
                return;
            }

            if(exception != null)
            {
                ExceptionHandler.Handle(ResourceUtil.IgnoreTitleStr, ResourceUtil.IgnoreFailedMessage, exception);
            }

        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This check is re-run whenever WPF requeries the command, so the item greys out while
            // the copy file area is empty or null.
            if(fileItemWrappers == null || fileItemWrappers.Count == 0 || String.IsNullOrEmpty(SyncCache.Instance.GetCopyFileArea()))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
		
        private String GetFileRelativePath(object handle)
        {
            if (handle == null)
            {
                return null;
            }

            // A LocalChangeSyncDTO gives its Path and a ChangeSyncDTO its PathHint; any other DTO
            // yields null, and the caller skips that wrapper.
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
