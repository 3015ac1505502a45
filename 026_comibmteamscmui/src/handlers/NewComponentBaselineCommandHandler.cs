/*
 * Handles the New Component Baseline command from a tree of workspaces and components. Execution
 * collects every selected tree item whose handle is a component working copy. Components whose
 * parent is a workspace are checked for conflicting and incoming changes. It then asks once for a
 * baseline name and comment. With a non-empty name it builds one create-baseline request per
 * component and sends them as a single blocking background operation behind a progress dialog. On
 * completion it reports errors, or refreshes stored baseline information once per affected
 * workspace and raises the sync cache event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Command to perform the New Component Baseline action.
    /// </summary>
    public class NewComponentBaselineCommandHandler
    {
        /// <summary>
        /// Owner for the name dialog, the progress dialog and error reporting.
        /// </summary>
        private DependencyObject parent;
        /// <summary>
        /// Written only during execution and read straight after; the values from the last check
        /// stay in the fields between calls.
        /// </summary>
        private bool hasConflictChanges = false;
        private bool hasIncomingChanges = false;

        public NewComponentBaselineCommandHandler(TreeView parentUI)
        {
            this.parent = parentUI;
        }

        /// <summary>
        /// When the parameter is a TreeView, the command is enabled only if its selected item is a
        /// component working copy. Any other parameter, including null, leaves the command enabled.
        /// </summary>
        public void CmdCanExecute_NewComponentBaseline(object sender, CanExecuteRoutedEventArgs e)
        {
            object parameter = e.Parameter;
            if (parameter is TreeView)
            {
                TreeView serviceTree = (TreeView)parameter;
                TreeItem serviceItem = (TreeItem)serviceTree.SelectedItem;

                if(serviceItem == null || !(serviceItem.Handle is ComponentWorkingCopy))
                {
                    e.CanExecute = false;
                    return;
                }                
            }
            e.CanExecute = true;
        }

        public void CmdExecuted_NewComponentBaseline(object sender, ExecutedRoutedEventArgs e)
        {
            object parameter = e.Parameter;

            // Parameters that are not a CustomTreeView skip all work, yet the event is still
            // marked handled below.
            if (parameter is CustomTreeView)
            {
                CustomTreeView changesTreeView = (CustomTreeView)parameter;
                List<object> selectedItems = changesTreeView.GetSelectedItems();
                List<ComponentWorkingCopy> componentWCs = new List<ComponentWorkingCopy>();

                foreach (object item in selectedItems)
                {
                    if (item is ScmTreeItem)
                    {
                        ScmTreeItem scmItem = item as ScmTreeItem;
                        ComponentWorkingCopy currentComponentWc = scmItem.Handle as ComponentWorkingCopy;
                        // Only a selected item whose handle is a component is added to the list.
                        if (currentComponentWc != null)
                        {
                            componentWCs.Add(currentComponentWc);
                        }

                        if (currentComponentWc != null)
                        {
                            // Components whose parent handle is not a workspace skip both change
                            // checks.
                            TreeItem parentItem = scmItem.Parent;
                            //Only check incoming/outgoing changes if we are in a load workspace
                            if (parentItem.Handle is WorkspaceWorkingCopy)
                            {
                                hasConflictChanges = CheckLoadedComponentChangesUtility.HasConflictingChanges(currentComponentWc);
                                // A conflict in any selected component ends the whole command. No
                                // baseline is created for any component, including those that
                                // passed earlier.
                                if (hasConflictChanges)
                                {
                                    MessageDialog.Info(SCMUILibraryResources.NEW_BASELINE_DIALOG_TITLE,
                                    SCMUILibraryResources.NEW_BASELINE_WARNING_CONFLICT);
                                    return;
                                }
                                hasIncomingChanges = CheckLoadedComponentChangesUtility.HasIncomingChanges(currentComponentWc);
                                if (hasIncomingChanges)
                                {
                                    // Incoming changes only warn. Cancel, which is also the
                                    // default button, ends the whole command; OK moves on to the
                                    // next selected item.
                                    MessageBoxResult result = MessageDialog.OkCancel(SCMUILibraryResources.NEW_BASELINE_DIALOG_TITLE,
                                    SCMUILibraryResources.NEW_BASELINE_WARNING_INCOMING, MessageBoxResult.Cancel);
                                    if (result == MessageBoxResult.Cancel)
                                    {
                                        return;
                                    }                                    
                                }                              
                            }
                        }                        
                    }
                }

                // Runs only after every selected item passed its checks, so one name and comment
                // apply to all collected components.
                CreateNewBaselines(componentWCs);
                
            }
            e.Handled = true;
        }

        /// <summary>
        /// Shows the modal name dialog. A null or empty name ends the method without creating
        /// anything.
        /// </summary>
        private void CreateNewBaselines(List<ComponentWorkingCopy> componentWCs)
        {
            NameAndDescriptionDialog dialog = new NameAndDescriptionDialog(parent, SCMUILibraryResources.NEW_BASELINE_DIALOG_TITLE,
                SCMUILibraryResources.ENTER_NEW_BASELINE_NAME, SCMUILibraryResources.NEW_BASELINE_NAME);
            WPFUtil.ShowModalDialog(dialog);
            string baselineName = dialog.Result;
            string baselineComment = dialog.Description;

            if (!string.IsNullOrEmpty(baselineName))
            {
                // create a progress monitor dialog that prevents the caller from saving second baseline before this operation ends
                ProgressMonitorDialog pm = new ProgressMonitorDialog((parent as FrameworkElement),
                    SCMUILibraryResources.NEW_BASELINE_DIALOG_TITLE);
                // The runner calls the operation delegate with the component list and then passes
                // its result, cancel flag and error to CreateBaselineComplete.
                OperationRunner<List<ComponentWorkingCopy>, CreateBaselineResultDTO>
                    runner = new OperationRunner<List<ComponentWorkingCopy>, CreateBaselineResultDTO>(pm)
                {
                    IsBlocking = true
                };

                OperationRunner<List<ComponentWorkingCopy>, CreateBaselineResultDTO>.RunWithProgress operation =
                    delegate(List<ComponentWorkingCopy> compWCs, IProgressMonitor monitor)
                    {
                        // Progress is reported against a total of 10 units. The server call gets
                        // its own sub-monitor worth 8 of them.
                        monitor = ProgressMonitorUtil.BeginWork(monitor, 
                            string.Format(SCMUILibraryResources.NEW_BASELINE_MESSAGE, baselineName), 10);

                        try
                        {
                            monitor.Worked(1);

                            // Uses the captured componentWCs rather than the delegate's compWCs
                            // argument; Run below passes that same list. The array index follows
                            // the list order.
                            ParmsCreateBaselineRequest[] requests = new ParmsCreateBaselineRequest[componentWCs.Count];

                            int i = 0;
                            foreach (ComponentWorkingCopy wc in componentWCs)
                            {
                                requests[i] = new ParmsCreateBaselineRequest();

                                // All requests share the same name and comment. Each one names a
                                // single component, the workspace that is its Parent, and that
                                // component's repository URI.
                                requests[i].name = baselineName;
                                requests[i].comment = baselineComment;
                                requests[i].componentItemId = wc.ItemId;

                                requests[i].workspace = new ParmsWorkspace();
                                requests[i].workspace.repositoryUrl = wc.Repository.ConnectionInfo.RepositoryURI;
                                requests[i].workspace.workspaceItemId = wc.Parent.ItemId;
                                
                                i++;
                            }

                            monitor.Worked(2);
                            // Cancellation is checked here, after the requests are built and
                            // before the server call starts.
                            ProgressMonitorUtil.CheckCancel(monitor);

                            // The dilemma handlers tell the client how to proceed in each
                            // situation (pending changes, out-of-sync state, baseline creation,
                            // sandbox update) that the call may meet.
                            ParmsCreateBaselines parms = new ParmsCreateBaselines();
                            parms.pendingChangesDilemmaHandler = new PendingChangesDilemma().Instruction;
                            parms.outOfSyncInstructions = new OutOfSyncDilemma().Instruction;
                            parms.createBaselineDilemmaHandler = CreateBaselineDilemma.DefaultInstance;
                            parms.sandboxUpdateDilemmaHandler = new UpdateSandboxDilemma().Instruction;
                            parms.requests = requests;

                            return FilesystemClient.DefaultInstance.CreateBaselines(parms, new SubProgressMonitor(monitor, 8));
                        }
                        finally
                        {
                            // The finally block runs whether the call returns or throws, so the
                            // monitor is always marked done.
                            monitor.Worked(1);
                            monitor.Done();
                        }
                    };
                runner.Run(operation, componentWCs, new OperationRunner<List<ComponentWorkingCopy>, CreateBaselineResultDTO>.RunCompleted(CreateBaselineComplete));
            }
        }

        private void CreateBaselineComplete(List<ComponentWorkingCopy> componentWCs,
            CreateBaselineResultDTO result, bool isCancelled, Exception error)
        {
            // An error is reported first and stops any further handling, whatever the cancel flag
            // or result.
            if (error != null)
            {
                ExceptionHandler.Handle(parent, SCMUILibraryResources.NEW_BASELINE_FAILED_TITLE,
                    SCMUILibraryResources.NEW_BASELINE_FAILED_MESSAGE, error);
                return;
            }

            if (isCancelled || result == null)
            {
                return;
            }

            // Only the first created baseline's id is traced, even when several components were
            // baselined.
            RTCTrace.Msg(TraceLevel.Info, "Created new baseline " + result.Baselines[0].Id);

            // Remembers workspaces already refreshed so that a workspace shared by several
            // components is updated once. Example: components in workspaces A, A and B give two
            // updates, A then B.
            List<string> workspaceItemIds = new List<string>();
            
            foreach (ComponentWorkingCopy wc in componentWCs)
            {
                string workspaceItemId = wc.Parent.ItemId;
                string repositoryURI = wc.Repository.ConnectionInfo.RepositoryURI;
                bool found = false;
                foreach (string id in workspaceItemIds)
                {
                    if (id.Equals(workspaceItemId))
                    {
                        found = true;
                        break;
                    }
                }

                //Update baseline info in workspace offline persistence to reflect baseline changes
                if (!found)
                {
                    workspaceItemIds.Add(workspaceItemId);
                    ComponentBaselineUpdater.UpdateBaselineInformation(repositoryURI, workspaceItemId);
                }
            }
            // Raised once, after all workspace updates.
            PendingChangesSynchronizer.RaiseSyncCacheEvent();
        }
    }
}
