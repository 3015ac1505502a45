/*
 * Deletes the SCM components selected in a tree from their workspaces or streams, after asking the
 * user to confirm. CmdCanExecute_DeleteComponent decides whether the command is enabled.
 * CmdExecuted_DeleteComponent sorts each selected component into loaded or not loaded, using the
 * sync cache, and counts loaded components with outgoing or unresolved changes in fields the base
 * class shares. Those fields must be set before CreateComponentRemoveMessage and the Confirm
 * methods run, because they choose their wording from them. Components that are not loaded are
 * deleted together in one blocking operation. Each loaded component is unloaded first, and its
 * completion callback then deletes it and raises the deletion events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.filesystem.client;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;

using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.service.cli;

namespace com.ibm.team.scm.ui.handlers
{
	/// <summary>
	/// The counters this handler sets before asking for confirmation are read by the inherited
	/// message and confirmation methods.
	/// </summary>
	internal class DeleteComponentCommandHandler : RemoveComponentFunctions
	{
		public DeleteComponentCommandHandler(TreeView parentUI) : base(parentUI)
		{
		}

        /// <summary>
        /// The command is disabled only when the parameter is a TreeView whose selected item is
        /// null or holds no ComponentWorkingCopy. Any other parameter, including null, leaves it
        /// enabled.
        /// </summary>
        public void CmdCanExecute_DeleteComponent(Object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            Object args = e.Parameter;

            if (args is TreeView)
            {
                TreeView tree = (TreeView)args;
                TreeItem item = (TreeItem)tree.SelectedItem;
                if (item == null || !(item.Handle is ComponentWorkingCopy))
                {
                    e.CanExecute = false;
                    return;
                }
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Does nothing unless the parameter is a CustomTreeView, but still marks the event handled
        /// at the end.
        /// </summary>
        public void CmdExecuted_DeleteComponent(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Object args = e.Parameter;

            // Stays true only while no selected component has been found loaded. The first loaded
            // one clears it, which switches to the unload-and-delete confirmation.
            bool bAllLoaded = true;
            // Reset on each run because these fields live on the handler instance and would
            // otherwise keep counts from an earlier delete.
            numberOfComponentsPendingChanges = 0;
            numberOfComponentsOutgoingChanges = 0;

            if (args is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)args;

                // get the selected component items
                List<Object> items = tree.GetSelectedItems();
                // These four lists are filled in lockstep, so index i of each bool list describes
                // componentWCs[i]. The grouping step below depends on that.
                List<ComponentWorkingCopy> componentWCs = new List<ComponentWorkingCopy>();
                List<bool> unloadedComponentsWS = new List<bool>();
                List<bool> componentsPendingChanges = new List<bool>();
                List<bool> componentsOutgoingChanges = new List<bool>();

                foreach (object item in items)
                {
                    if (item is ScmTreeItem)
                    {
                        ScmTreeItem componentItem = item as ScmTreeItem;
                        ComponentWorkingCopy componentWC = componentItem.Handle as ComponentWorkingCopy;
                        if (componentWC != null)
                        {
                            componentWCs.Add(componentWC);
                            
                            TreeItem parentItem = componentItem.Parent;
                            // Defaults to not loaded with no changes. A component whose parent is
                            // not a workspace, such as a stream, is never checked for changes.
                            bool unloadedComponentWS = true;
                            bool hasOutgoingChanges = false;
                            bool hasPendingChanges = false;
                            if (parentItem.Handle is WorkspaceWorkingCopy)
                            {
                                // Check for unloaded component
                                unloadedComponentWS = !NeedToUnloadComponent(parentItem.Handle as WorkspaceWorkingCopy, componentWC);
                                // Only components loaded in this workspace can lose local changes,
                                // so only they are checked.
                                if (!unloadedComponentWS)
                                {
                                    // Check for non-resolved and outgoing changes, need to confirm lose of changes
                                    hasOutgoingChanges = CheckLoadedComponentChangesUtility.HasOutgoingChanges(componentWC);
                                    if (hasOutgoingChanges)
                                        numberOfComponentsOutgoingChanges++;

                                    hasPendingChanges = CheckLoadedComponentChangesUtility.HasUnresolvedChanges(componentWC);
                                    if (hasPendingChanges)
                                        numberOfComponentsPendingChanges++;
                                }
                            }
                            // Appended for every component, loaded or not, to keep the indexes
                            // aligned with componentWCs.
                            unloadedComponentsWS.Add(unloadedComponentWS);
                            componentsOutgoingChanges.Add(hasOutgoingChanges);
                            componentsPendingChanges.Add(hasPendingChanges);
                            if (!unloadedComponentWS)
                            {
                                // we need to show the message when one of the component is loaded
                                bAllLoaded = false;
                            }
                        }
                    }
                }

                {
                bool proceedWithDelete = false;

                // Counts only items that hold a component. Other selected items are ignored.
                numberOfSelectedComponents = componentWCs.Count;

                // With no components selected it returns before e.Handled is set.
                if (numberOfSelectedComponents == 0)
                    return;

                // component is unloaded
                if (bAllLoaded)
                {
                    // The wording depends on numberOfSelectedComponents, which must be assigned
                    // just above.
                    string message = CreateComponentRemoveMessage(tree);

                    // The dialog defaults to Cancel, so only an explicit OK goes on.
                    MessageBoxResult answer = MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, message,  MessageBoxResult.Cancel);
                    if (answer == MessageBoxResult.OK) 
                        proceedWithDelete = true;
                }
                else
                {   // ask the user to unload also the component from the workspace
                    // At least one component is loaded, so the Yes/No dialog adds the unload
                    // warning.
                    proceedWithDelete = ConfirmUnloadAndDeleteComponent(tree);
                }

                // Unresolved changes are confirmed before outgoing ones, and each dialog appears
                // only if its count is above zero. A refusal at any step cancels the whole delete.
                if (proceedWithDelete)
                {
                    // confirm lose of uncommitted changes, if any
                    if (numberOfComponentsPendingChanges > 0)
                        proceedWithDelete = ConfirmLoseUnresolvedChanges();

                    if (proceedWithDelete && numberOfComponentsOutgoingChanges > 0)
                        proceedWithDelete = ConfirmLoseOutgoingChanges();
                }

                if (proceedWithDelete)
                {
                    // group the unloaded and the loaded components separately
                    int index = 0;
                    // Makes sure the open solution is closed at most once, and only when a
                    // solution directory exists and at least one loaded component is being
                    // deleted.
                    bool workspaceClosed = false;
                    string solutionsFolder = ScmUtil.GetSolutionDirectory();
                    string sandboxFolder = FilesystemClient.DefaultInstance.CurrentSandbox;

                    List<ComponentWorkingCopy> unloadedComponents = new List<ComponentWorkingCopy>();
                    List<ComponentWorkingCopy> loadedComponents = new List<ComponentWorkingCopy>();
                    
                    // Splits by the flags gathered earlier. For example, with flags [true, false,
                    // true], components 0 and 2 go to unloadedComponents and component 1 to
                    // loadedComponents.
                    foreach (ComponentWorkingCopy componentWC in componentWCs)
                    {
                        if (unloadedComponentsWS[index])
                            unloadedComponents.Add(componentWC);
                        else
                            loadedComponents.Add(componentWC);
                        // Unloaded components are deleted in one batch first, then each loaded one
                        // is handled on its own.
                        index++;
                    }

                    // first delete the unloaded components
                    DeleteAllComponents(unloadedComponents);

                    // then the loaded ones
                    foreach (ComponentWorkingCopy componentWC in loadedComponents)
                    {
                        // close the solution the first time
                        if (!string.IsNullOrEmpty(solutionsFolder) && !workspaceClosed)
                        {
                            // Closed before the first unload, presumably so the sandbox files can
                            // be released.
                            ScmUtil.CloseSolution();
                            workspaceClosed = true;
                        }

                        // Runs a blocking unload. Its completion callback, UnloadComplete, deletes
                        // this component only if the unload succeeded.
                        UnloadAndDeleteComponent(sandboxFolder, componentWC);
                    }

                }

                }
            }
        	// Reached after a delete, a cancelled confirmation, or a parameter that is not a
        	// CustomTreeView.
        	e.Handled = true;
        }

	}

	/// <summary>
	/// What the delete and remove component handlers share: the counts of the selection, the
	/// confirmations, and the unload, remove and delete operations.
	/// </summary>
	public class RemoveComponentFunctions
	{
        /// <summary>
        /// Owner for progress dialogs, error reports and deletion events. Set once from the
        /// constructor's tree view.
        /// </summary>
        protected DependencyObject parent;

        /// <summary>
        /// Set by the subclass before the message and confirmation methods are called, which pick
        /// singular, "some" or "all" wording from them.
        /// </summary>
        protected int numberOfSelectedComponents;
        protected int numberOfComponentsPendingChanges;
        protected int numberOfComponentsOutgoingChanges;

        /// <summary>
        /// The warning shown with the confirmation when a loaded component is to be removed.
        /// </summary>
        protected string RemoveLoadedComponentMessage = SCMUILibraryResources.UNLOAD_REMOVE_COMPONENT_MESSAGE;

        /// <summary>
        /// The tree view passed in becomes the parent for every dialog these methods open.
        /// </summary>
        public RemoveComponentFunctions(TreeView parentUI)
        {
            parent = parentUI;
        }

        /// <summary>
        /// Prepares the message to show at the delete component confirmation dialog
        /// </summary>
        /// <param name="tree">Tree holding the selected components</param>
        /// <returns>String</returns>
        protected string CreateComponentRemoveMessage(CustomTreeView tree)
        {
            // Kept when no case below applies, for example when nothing is selected or a single
            // component's parent is neither a stream nor a workspace.
            string message = SCMUILibraryResources.CONFIRM_REMOVE_COMPONENT_MESSAGE;

            // exactly one component is selected
            if (numberOfSelectedComponents == 1)
            {
                string workspaceName = string.Empty;
                // Uses the tree's SelectedItem. When exactly one component is selected, that is
                // the item in question.
                TreeItem item = tree.SelectedItem as TreeItem;
                if (item != null)
                {
                    ComponentWorkingCopy componentWC = item.Handle as ComponentWorkingCopy;
                    if (componentWC != null)
                    {
                        // get the workspace's name
                        TreeItem parentItem = item.Parent;
                        // The parent may be a stream or a workspace. Both expose a DTO with a
                        // Name.
                        if (parentItem.Handle is StreamWorkingCopy)
                        {
                            workspaceName = (parentItem.Handle as StreamWorkingCopy).DTO.Name;
                        } 
                        else 
                        if (parentItem.Handle is WorkspaceWorkingCopy)
                        {
                            workspaceName = (parentItem.Handle as WorkspaceWorkingCopy).DTO.Name;
                        }

                        // The named message is used only when a parent name was found. Otherwise
                        // the generic one stays.
                        if (!string.IsNullOrEmpty(workspaceName))
                        {
                            message = string.Format(SCMUILibraryResources.CONFIRM_REMOVE_COMPONENT_FROM_WS_MESSAGE, componentWC.Name, workspaceName);
                        }
                    }
                }
            }

            // multiple component selected
            if (numberOfSelectedComponents > 1)
            {
                // For example, three selected components fill the resource format with 3.
                message = string.Format(SCMUILibraryResources.CONFIRM_DELETE_COMPONENTS_MESSAGE, numberOfSelectedComponents);
            }
            
            return message;
        }

		/**
		 * Unload a component, then delete it.
		 */
		protected void UnloadAndDeleteComponent(string sandboxFolder, ComponentWorkingCopy componentWC)
		{
            // get the workspace
            Workspace workspace = componentWC.Parent;

            // Start operation using progress dialog
            ProgressMonitorDialog progress = new ProgressMonitorDialog(parent as FrameworkElement, SCMUILibraryResources.UNLOAD_COMPONENT_TITLE);

            // The output type is ComponentWorkingCopy so that UnloadComplete receives the
            // component it must delete next.
            OperationRunner<object, ComponentWorkingCopy> run = new OperationRunner<object, ComponentWorkingCopy>(progress);
            // Blocking makes each loaded component's unload finish before the caller's loop moves
            // on to the next one.
            run.IsBlocking = true; // blocks until all processing is complete
			// The 10 work units are split as 1 before the lookup, 8 for the unload sub-monitor and
			// 1 in the finally block.
			run.Run(delegate(Object input, IProgressMonitor monitor)
			{
				monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SCMUILibraryResources.UNLOAD_COMPONENT_MESSAGE, componentWC.Name), 10);

				try
				{
					monitor.Worked(1); // user may cancel monitor
					// The repository is found by URI. If none is known, the exception reaches
					// UnloadComplete as its error.
					ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(componentWC.Repository.ConnectionInfo.RepositoryURI);
					if (repo == null)
						throw new UnknownRepositoryException(componentWC.Repository.ConnectionInfo.RepositoryURI, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());

                    // force the unload
                    FilesystemClient.DefaultInstance.UnloadComponents(sandboxFolder, repo, workspace.ItemId, new string[] { componentWC.ItemId }, true, new SubProgressMonitor(monitor, 8));
					
					// Returned so the completion callback knows which component to delete.
					return componentWC;
				}
				finally
				{
					// Runs even when the lookup or unload throws, so the monitor is always
					// finished.
					monitor.Worked(1);
					monitor.Done();
				}
			}, new Object(), UnloadComplete);
		}

		/// <summary>
		/// A cancelled unload does not go on to delete the component.
		/// </summary>
		void UnloadComplete(object input, ComponentWorkingCopy componentWC, bool isCancelled, Exception error)
		{
			if (isCancelled)
				return;

			if (error != null)
			{
                // On failure the error is reported and the component is not deleted.
                ExceptionHandler.Handle(parent, SCMUILibraryResources.UNLOAD_FAILED_TITLE, string.Format(SCMUILibraryResources.UNLOAD_COMPONENT_FAILED_MESSAGE, componentWC.Name), error);
                return;
			}

            // unload is completed, component can be deleted
            DeleteComponent(componentWC);
		}

        /// <summary>
        /// Deletes a previously unloaded component
        /// </summary>
        /// <param name="componentWC">Component to delete</param>
        void DeleteComponent(ComponentWorkingCopy componentWC)
        {
            // Start operation using progress dialog
            ProgressMonitorDialog progress = new ProgressMonitorDialog(parent, SCMUILibraryResources.REMOVE_COMPONENT_TITLE);

            // The component is passed in as the input and reaches DeleteComplete as its first
            // argument, because the delegate itself returns null.
            OperationRunner<ComponentWorkingCopy, object> run = new OperationRunner<ComponentWorkingCopy, object>(progress);
            run.IsBlocking = true; // blocks until all processing is complete
            run.Run(delegate(ComponentWorkingCopy input, IProgressMonitor monitor)
            {
                // The 20 work units are split as 5 before, 10 for the delete sub-monitor and 5 in
                // the finally block.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REMOVE_COMPONENT_TITLE, 20);

                try
                {
                    monitor.Worked(5);
                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(componentWC.Repository.ConnectionInfo.RepositoryURI);
                    if (repo == null)
                        throw new UnknownRepositoryException(componentWC.Repository.ConnectionInfo.RepositoryURI, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());

                    // delete the component
                    FilesystemClient.DefaultInstance.DeleteComponentFromWorkspace(repo, componentWC.Parent, componentWC.ItemId, new SubProgressMonitor(monitor, 10));
                    
                    // The output is unused, since DeleteComplete works from the input component.
                    return null;
                }
                finally
                {
                    monitor.Worked(5);
                    monitor.Done();
                }
            }, componentWC, DeleteComplete);
        }

        /// <summary>
        /// Called when the delete command has completed.
        /// </summary>
        void DeleteComplete(ComponentWorkingCopy componentWC, Object input, bool isCancelled, System.Exception error)
        {
            // A cancelled delete raises no events.
            if (isCancelled)
                return;

            if (error != null)
            {
                // A failure is reported with the component's name, and no events are raised.
                ExceptionHandler.Handle(parent, SCMUILibraryResources.REMOVE_COMPONENT_FAILED_TITLE, String.Format(SCMUILibraryResources.REMOVE_COMPONENT_FAILED_MESSSAGE, componentWC.Name), error);
                return;
            }

            // let editors know that the component is deleted
            try
            {
				// The event takes a list, so a single-element list is built for this one
				// component.
				List<ComponentWorkingCopy> comps = new List<ComponentWorkingCopy>();
				comps.Add(componentWC);
                ScmEventMediator.DefaultInstance.OnComponentDeleted(parent, componentWC.Repository, componentWC.Parent, new List<ComponentWorkingCopy>(comps));
                PendingChangesSynchronizer.RaiseSyncCacheEvent();
            }
            catch (Exception x)
            {
                // An error while notifying listeners is only traced, because the component has
                // already been deleted.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "DeleteComponentCommandHandler::DeleteComplete: error " + x);
            }
        }

        /// <summary>
        /// Deletes multiple components at once
        /// </summary>
        protected void DeleteAllComponents(List<ComponentWorkingCopy> componentWCs)
        {
            // An empty list opens no progress dialog. It also has to return here because the
            // lookup below reads componentWCs[0].
            if (componentWCs.Count <= 0)
                return;

            // Start operation using progress dialog
            ProgressMonitorDialog progress = new ProgressMonitorDialog(parent, SCMUILibraryResources.REMOVE_COMPONENT_TITLE);

            OperationRunner<List<ComponentWorkingCopy>, object> run = new OperationRunner<List<ComponentWorkingCopy>, object>(progress);
            run.IsBlocking = true; // blocks until all processing is complete
            run.Run(delegate(List<ComponentWorkingCopy> input, IProgressMonitor monitor)
            {
                 // multiple components
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.REMOVE_COMPONENT_TITLE, componentWCs.Count+10);

                try
                {
                    monitor.Worked(5); // user may cancel monitor

                    // The repository is taken from the first component and used to delete every
                    // component in the list.
                    ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(componentWCs[0].Repository.ConnectionInfo.RepositoryURI);
                    if (repo == null)
                        throw new UnknownRepositoryException(componentWCs[0].Repository.ConnectionInfo.RepositoryURI, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());

                    foreach (ComponentWorkingCopy componentWC in componentWCs)
                    {
                        // If one delete throws, the loop stops there. Components already deleted
                        // stay deleted and the error goes to DeleteAllComplete.
                        FilesystemClient.DefaultInstance.DeleteComponentFromWorkspace(repo, componentWC.Parent, componentWC.ItemId, new SubProgressMonitor(monitor, 1));
                    }

                    return null;
                }
                finally
                {
                    monitor.Worked(5);
                    monitor.Done();
                }
            }, componentWCs, DeleteAllComplete);
        }

        /// <summary>
        /// Called when the delete command has completed.
        /// </summary>
        void DeleteAllComplete(List<ComponentWorkingCopy> componentWCs, Object input, bool isCancelled, System.Exception error)
        {
            // The guard repeats the caller's check because componentWCs[0] is read below.
            if (componentWCs.Count <= 0)
                return;

            if (isCancelled)
                return;

            if (error != null)
            {
                ExceptionHandler.Handle(parent, SCMUILibraryResources.REMOVE_COMPONENT_FAILED_TITLE, String.Format(CommonMessages.ERROR_EXECUTING_OPERATION_MESSAGE), error);
                return;
            }

            // fire an event that the component(s) has been deleted
            try
            {
                // One event covers the whole list, using the repository and parent of the first
                // component for all of them.
                ScmEventMediator.DefaultInstance.OnComponentDeleted(parent, componentWCs[0].Repository, componentWCs[0].Parent, componentWCs);
                PendingChangesSynchronizer.RaiseSyncCacheEvent();
            }
            catch (Exception x)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "DeleteComponentCommandHandler::DeleteComplete: error " + x);
            }
        }
        
        /// <summary>
        /// Check if we need to unload the component from the workspace
        /// </summary>
        /// <param name="workspace">Workspace working copy</param>
        /// <returns>TRUE the component is loaded.
        /// FALSE otherwise</returns>
        protected Boolean NeedToUnloadComponent(WorkspaceWorkingCopy workspace, ComponentWorkingCopy component)
        {
            // look up the loaded components in the sync cache
            var loadedComponents = SyncCache.Instance.GetLoadedComponents();
            // A match needs both the component ID and this workspace's ID. The same component
            // loaded only in another workspace gives false.
            foreach (SyncCache.LoadedComponent c in loadedComponents)
            {
                if (component.ItemId.Equals(c.componentItemId))
                {
                    if (workspace.DTO.ItemId.Equals(c.workspaceItemId))
                        return true;
                }
            }
            // An empty sync cache, or one with no matching entry, counts as not loaded.
            return false;
        }
        
        /// <summary>
        /// Confirm lose of of unresolved/conflicted changes in the components to be removed
        /// </summary>
        /// <returns>True if Delete should proceed,
        /// False if it should be cancelled</returns>
        protected bool ConfirmLoseUnresolvedChanges()
        {
            string message = SCMUILibraryResources.CONFIRM_DELETE_COMPONENT_PENDING_CHANEGS;
            // For one component the singular message is used. For several, fewer pending than
            // selected (for example 1 of 3) picks the "some" message, and 3 of 3 picks the "all"
            // message.
            if (numberOfSelectedComponents > 1)
            {
                message = (numberOfComponentsPendingChanges < numberOfSelectedComponents) ? SCMUILibraryResources.CONFIRM_DELETE_SOME_COMPONENTS_PENDING_CHANGES : SCMUILibraryResources.CONFIRM_DELETE_COMPONENTS_PENDING_CHANGES;
            }
            // This dialog uses the unload title, unlike the outgoing-changes dialog, and defaults
            // to Cancel.
            MessageBoxResult answer = MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_UNLOAD_TITLE, message, MessageBoxResult.Cancel);
            return answer == MessageBoxResult.OK;
        }

        /// <summary>
        /// Confirm lose of outgoing changes in the components to be removed
        /// </summary>
        /// <returns>True if Delete should proceed,
        /// False if it should be cancelled</returns>
        protected bool ConfirmLoseOutgoingChanges()
        {
            string message = SCMUILibraryResources.CONFIRM_DELETE_COMPONENT_OUTGOING_CHANGES;
            if (numberOfSelectedComponents > 1)
            {
                // The same rule as for unresolved changes: 2 of 4 with outgoing changes gives the
                // "some" wording, 4 of 4 the "all" wording.
                message = (numberOfComponentsOutgoingChanges < numberOfSelectedComponents) ? SCMUILibraryResources.CONFIRM_DELETE_SOME_COMPONENTS_OUTGOING_CHANGES : SCMUILibraryResources.CONFIRM_DELETE_COMPONENTS_OUTGOING_CHANGES;
            }
            // Only an explicit OK lets the delete go ahead.
            MessageBoxResult answer = MessageDialog.OkCancel(SCMUILibraryResources.CONFIRM_DELETE_TITLE, message, MessageBoxResult.Cancel);
            return answer == MessageBoxResult.OK;
        }

        /// <summary>
        /// Inner class, instance of which will be used for showing delete confirmation dialog.
        /// It provides a panel holding the given text.
        /// </summary>
        class DialogContent
        {
            /// <summary>
            /// Wraps the text in a TextBlock inside a vertical StackPanel, so the dialog can show
            /// it as extra content.
            /// </summary>
            internal FrameworkElement CreateDialogContent(string text)
            {
                // Create a panel to hold everything
                StackPanel dialogPanel = new StackPanel();
                dialogPanel.Orientation = Orientation.Vertical;

                TextBlock txtBlock = new TextBlock();
                txtBlock.Text = text;
                dialogPanel.Children.Add(txtBlock);
                                
                return dialogPanel;
            }
        }

        /// <summary>
        /// Shows the remove message in a Yes/No dialog that defaults to No, with
        /// RemoveLoadedComponentMessage added below it as extra content.
        /// </summary>
        protected bool ConfirmUnloadAndDeleteComponent(CustomTreeView parentControl)
        {
            string message = CreateComponentRemoveMessage(parentControl);
            BasicMessageDialog dialog = new BasicMessageDialog(parentControl, SCMUILibraryResources.CONFIRM_DELETE_TITLE, message, SystemIcons.Question, BasicMessageDialog.Yes_No, MessageBoxResult.No);

            DialogContent dialogContent = new DialogContent();
            dialog.SetDialogContent(dialogContent.CreateDialogContent(RemoveLoadedComponentMessage));

            // Modal, so the result is read only after the user closes the dialog.
            WPFUtil.ShowModalDialog(dialog);

            // Closing the dialog any way other than Yes counts as a refusal.
            return dialog.Result == MessageBoxResult.Yes;
        }
	}
}
