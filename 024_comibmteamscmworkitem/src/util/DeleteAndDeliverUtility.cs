/*
 * Removes top-level shared folders from a sandbox inside a blocking, cancellable progress dialog.
 * Only relativePaths are passed on to DeleteTopLevelFolderUtility. When the removal succeeds, the
 * completion delegate shows an information dialog telling the user to deliver through pending
 * changes. No delivery is done from this code.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Threading;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.repository.common;

using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.common.query;

using com.ibm.team.workitem.client;
using com.ibm.team.workitem.ui.explorer.attributes;

using com.ibm.team.foundation.core;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.ui;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.operationparms;

using com.ibm.team.process.ui.authentication;

using com.ibm.team.scm.workitem.handlers;
using com.ibm.team.scm.workitem.resources;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.exceptions;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.ui.operationrunner;

namespace com.ibm.team.scm.workitem.util
{
    public class DeleteAndDeliverUtility
    {

        /// <summary>
        /// Entry point for deleting shares; after an error or a cancel no instruction message is
        /// shown.
        /// </summary>
        public static void DeleteAndDeliverTopLevelShares(string sandbox, string[] paths, IList<string> relativePaths)
        {
            RTCTrace.Msg(TraceLevel.Info, "DeleteAndDeliverTopLevelShares : Enter");
            ProgressMonitorDialog progressDialog = new ProgressMonitorDialog(null, ScmWorkItemLibraryResources.DeleteResources);

            // Create a runner and run
            OperationRunner<Object, Object> deleteRunner = new OperationRunner<Object, Object>(progressDialog)
            {
                IsBlocking = true,
                CanCancel = true
            };

            deleteRunner.Run(new OperationRunner<Object, Object>.RunWithProgress(delegate(Object obj, IProgressMonitor monitor)
            {
                try
                {
                    monitor = ProgressMonitorUtil.BeginWork(monitor, ScmWorkItemLibraryResources.DeleteResourcesInProgress, 100);

                    DeleteTopLevelFolderUtility.DeleteParameters param = new DeleteTopLevelFolderUtility.DeleteParameters()
                    {
                        _parent = progressDialog, 
                        _topLevelFolders = new List<string>(), 
                        _sandbox = sandbox 
                    };
                    // The caller's list is copied into a new list; a null relativePaths makes
                    // AddRange throw inside the delegate, and that error reaches the completion
                    // delegate.
                    param._topLevelFolders.AddRange(relativePaths);
                    // The whole 100-unit budget goes to the deletion, which receives the sandbox
                    // and the dialog through param.
                    DeleteTopLevelFolderUtility.DeleteTopLevelFolderFromSandbox(param, new SubProgressMonitor(monitor, 100));
                    return null;
                }
                finally
                {
                    monitor.Done();
                }
            }),
            null, new OperationRunner<Object, Object>.RunCompleted(
                delegate(Object obj1, Object obj2, bool isCancelled, System.Exception exp)
                {
                    // Cancelling skips the instruction message entirely.
                    if (isCancelled) return;
                    if (exp != null)
                    {
                        ExceptionHandler.HandleException(ScmWorkItemLibraryResources.DeleteResources, ScmWorkItemLibraryResources.DeleteResourcesError, exp);
                        return;
                    }

                    // The message always starts with the deliver-through-pending-changes text and
                    // gains a second line of navigation help only when the environment flag asks
                    // for it.
                    StringBuilder buff = new StringBuilder();
                    buff.Append(ScmWorkItemLibraryResources.DeliverUsePC);
                    //Add the pendings changes instructions if it is  necessary
                    if (FilesystemClientEnvironment.NeedHelpToNavigateToPendingChanges)
                    {
                        buff.AppendLine();
                        buff.Append(FilesystemClientCommonMessages.NAVIGATE_PC_VIEW_INSTRUCTION);
                    }
                    // Shown under the deliver title although nothing is delivered here; the user
                    // has to deliver the deletions afterwards.
                    MessageDialog.Info(ScmUILibraryCommonMessages.DELIVER_TITLE, buff.ToString());
                }));
        }
    }
}
