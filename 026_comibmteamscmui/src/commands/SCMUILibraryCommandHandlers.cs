/*
 * Builds the WPF command bindings for the SCM tree views and supplies the handlers behind them.
 * Simpler commands are bound to private static Executed/CanExecute pairs in this class. The rest
 * are built by handler objects that are created with a tree view or a workspace wrapper, and
 * either their Binding property or their instance methods are returned. Most Executed handlers
 * expect the command parameter to be the tree itself and act on the selected TreeItem's Handle.
 * The refresh commands do no work of their own; they only raise events through
 * ScmEventMediator.DefaultInstance. Every static CanExecute here sets CanExecute to true without
 * condition, so unsuitable selections are filtered inside the Executed handlers, which then do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;

using com.ibm.team.process.common;

using com.ibm.team.repository.common;
using com.ibm.team.repository.dtos;


using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.operations;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;
using com.ibm.team.scm.ui.editors.workspace;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.scm.common.events;

using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards.newstream;

namespace com.ibm.team.scm.ui.commands
{
    /// <summary>
    /// Holds no state; each Create method returns a new binding, and where a handler object is used
    /// a new instance of it, so calling a factory twice gives two independent bindings.
    /// </summary>
    public static class SCMUILibraryCommandHandlers
    {
        /// <summary>
        /// The static handlers carry no per-view data, so one binding shape serves any tree that
        /// passes itself as the command parameter.
        /// </summary>
        public static CommandBinding CreateNewWorkspaceCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.NewRepositoryWorkspace,
                new ExecutedRoutedEventHandler(CmdExecuted_NewRepositoryWorkspace),
                new CanExecuteRoutedEventHandler(CmdCanExecute_NewRepositoryWorkspace));
        }

        public static CommandBinding CreateNewComponentCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.NewComponent, new ExecutedRoutedEventHandler(CmdExecuted_NewComponent), new CanExecuteRoutedEventHandler(CmdCanExecute_NewComponent));
        }

        /// <summary>
        /// The command and both callbacks come from the handler's own Binding, which is built
        /// around the given wrapper and parent.
        /// </summary>
        public static CommandBinding CreateDuplicateWorkspaceCommandBinding(WorkspaceWrapper wrapper, DependencyObject parent)
        {
            DuplicateWorkspaceCommandHandler handler = new DuplicateWorkspaceCommandHandler(wrapper, parent);
            return handler.Binding;
        }

        public static CommandBinding CreateCopyUrlCommandBinding(WorkspaceWrapper wrapper, DependencyObject parent)
        {
            CopyUrlCommandHandler handler = new CopyUrlCommandHandler(wrapper, parent);
            return handler.Binding;
        }

        public static CommandBinding CreateRefreshStreamCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.RefreshStream,
                new ExecutedRoutedEventHandler(CmdExecuted_RefreshStream),
                new CanExecuteRoutedEventHandler(CmdCanExecute_RefreshStream));
        }

        public static CommandBinding CreateRefreshStreamsCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.RefreshStreams,
                new ExecutedRoutedEventHandler(CmdExecuted_RefreshStreams),
                new CanExecuteRoutedEventHandler(CmdCanExecute_RefreshStreams));
        }

        public static CommandBinding CreateRefreshWorkspaceCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.RefreshWorkspace,
                new ExecutedRoutedEventHandler(CmdExecuted_RefreshWorkspace),
                new CanExecuteRoutedEventHandler(CmdCanExecute_RefreshWorkspace));
        }

        /// <summary>
        /// The binding's delegates point at instance methods of a handler that captured
        /// selectedTreeView, so that handler stays alive as long as the binding does.
        /// </summary>
        public static CommandBinding CreateDeleteWorkspaceCommandBinding(TreeView selectedTreeView)
        {
            var handler = new DeleteRepositoryWorkspaceCommandHandler(selectedTreeView);
            return new CommandBinding(SCMUILibraryCommands.DeleteWorkspace,
                new ExecutedRoutedEventHandler(handler.CmdExecuted_DeleteWorkspace),
                new CanExecuteRoutedEventHandler(handler.CmdCanExecute_DeleteWorkspace));
        }

        /// <summary>
        /// Tied to the RefreshWorkspaces command; the Executed handler expects the selected node to
        /// be a repository node.
        /// </summary>
        public static CommandBinding CreateRefreshWorkspaceGroupCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.RefreshWorkspaces,
                new ExecutedRoutedEventHandler(CmdExecuted_RefreshWorkspaceGroup),
                new CanExecuteRoutedEventHandler(CmdCanExecute_RefreshWorkspaceGroup));
        }

        public static CommandBinding CreateRefreshWorkspaceGroupsCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.RefreshWorkspaceGroups,
                new ExecutedRoutedEventHandler(CmdExecuted_RefreshWorkspaceGroups),
                new CanExecuteRoutedEventHandler(CmdCanExecute_RefreshWorkspaceGroups));
        }

        public static CommandBinding CreateDeleteComponentCommandBinding(TreeView selectedTreeView)
        {
            var handler = new DeleteComponentCommandHandler(selectedTreeView);
            return new CommandBinding(SCMUILibraryCommands.DeleteComponent,
                new ExecutedRoutedEventHandler(handler.CmdExecuted_DeleteComponent),
                new CanExecuteRoutedEventHandler(handler.CmdCanExecute_DeleteComponent));
        }

        /// <summary>
        /// Same pattern as delete: a per-tree handler whose instance methods become the Executed
        /// and CanExecute callbacks.
        /// </summary>
        public static CommandBinding CreateNewBaselineCommandBinding(TreeView selectedTreeView)
        {
            var handler = new NewComponentBaselineCommandHandler(selectedTreeView);
            return new CommandBinding(SCMUILibraryCommands.NewComponentBaseline,
                new ExecutedRoutedEventHandler(handler.CmdExecuted_NewComponentBaseline),
                new CanExecuteRoutedEventHandler(handler.CmdCanExecute_NewComponentBaseline));
        }

        public static CommandBinding CreateRenameComponentCommandBinding(TreeView selectedTreeView)
        {
            var handler = new RenameComponentCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateChangeComponentOwnerCommandBinding(TreeView selectedTreeView)
        {
            var handler = new ChangeComponentOwnerCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateChangeComponentAccessCommandBinding(TreeView selectedTreeView)
        {
            var handler = new ChangeComponentAccessCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// Builds the same handler type as CreateChangeComponentAccessCommandBinding; each call
        /// creates its own instance around the given tree.
        /// </summary>
        public static CommandBinding CreateChangeComponentAccessControlCommandBinding(TreeView selectedTreeView)
        {
            var handler = new ChangeComponentAccessCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateDeleteStreamCommandBinding(TreeView selectedTreeView)
        {
            var handler = new DeleteStreamCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateRenameWorkspaceCommandBinding(TreeView selectedTreeView)
        {
            var handler = new RenameWorkspaceCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateOpenWorkspaceCommandBinding(WorkspaceWrapper wrapper, DependencyObject parent)
        {
            OpenWorkspaceCommandHandler handler = new OpenWorkspaceCommandHandler(wrapper, parent);
            return handler.Binding;
        }

        /// <summary>
        /// Converts a tree item into a WorkspaceWrapper. Workspace working copies reach their
        /// connection through Parent, and stream working copies through Repository. The DTO
        /// supplies the item id, the name and its Stream value. Any other handle type yields null.
        /// </summary>
        private static WorkspaceWrapper GetWorkspaceWrapper(TreeItem treeItem)
        {
            Object handle = treeItem.Handle;
            com.ibm.team.scm.Workspace workspace = null;

            String repositoryUri = null;

            WorkspaceWrapper wrapper = null;

            if (handle is WorkspaceWorkingCopy)
            {
                WorkspaceWorkingCopy workspaceWC = handle as WorkspaceWorkingCopy;

                repositoryUri = workspaceWC.Parent.ConnectionInfo.RepositoryURI;
                workspace = workspaceWC.DTO;

            }
            else if (handle is StreamWorkingCopy)
            {
                StreamWorkingCopy streamWC = handle as StreamWorkingCopy;

                repositoryUri = streamWC.Repository.ConnectionInfo.RepositoryURI;
                workspace = streamWC.DTO;
            }

            // Both the DTO and a non-empty repository URI are required. For example, a stream
            // whose connection has an empty URI returns null instead of a wrapper.
            if (workspace != null && !String.IsNullOrEmpty(repositoryUri))
            {
                wrapper = new WorkspaceWrapper(repositoryUri, workspace.ItemId, workspace.Name, workspace, null, workspace.Stream);
            }

            return wrapper;
        }

        public static CommandBinding CreateRenameStreamCommandBinding(TreeView selectedTreeView)
        {
            var handler = new RenameStreamCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// Does nothing unless the parameter is a TreeView. When a stream is selected, the wizard
        /// is seeded with that stream's working copy; for any other selection it opens unseeded.
        /// </summary>
        private static void CmdExecuted_NewRepositoryWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is TreeView)
            {
                TreeView tree = (TreeView)param;

                // With nothing selected, ti is null and the wizard opens with no stream.
                TreeItem ti = (TreeItem)tree.SelectedItem;

                if (ti != null && ti.Handle is com.ibm.team.scm.common.StreamWorkingCopy)
                {
                    StreamWorkingCopy streamWC = ti.Handle as StreamWorkingCopy;

                    NewRepositoryWorkspaceWizardController wiz = new NewRepositoryWorkspaceWizardController(tree, streamWC);
                    wiz.Show();
                    // The return prevents the unseeded wizard below from also opening for the same
                    // command.
                    return;
                }

                NewRepositoryWorkspaceWizardController wc = new NewRepositoryWorkspaceWizardController(tree);
                wc.Show();
            }
        }

        private static void CmdCanExecute_NewRepositoryWorkspace(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Acts only when the selected node's handle is a workspace working copy. With no selection
        /// or any other node type it returns silently, even though CanExecute reported true.
        /// </summary>
        private static void CmdExecuted_NewComponent(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is TreeView)
            {
                TreeView tree = (TreeView)param;
                TreeItem ti = (TreeItem)tree.SelectedItem;

                WorkspaceWorkingCopy wwc = ti != null ? ti.Handle as WorkspaceWorkingCopy : null;
                if (wwc != null)
                {
                    CreateNewComponentDialog d = new CreateNewComponentDialog(tree, false);
                    // The dialog receives the working copy's Parent together with the workspace
                    // DTO.
                    d.CreateNewComponent(wwc.Parent, wwc.DTO);
                }
            }
        }

        private static void CmdCanExecute_NewComponent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static CommandBinding CreateNewStreamCommandBinding()
        {
            return new CommandBinding(SCMUILibraryCommands.NewStream,
                new ExecutedRoutedEventHandler(CmdExecuted_NewStream),
                new CanExecuteRoutedEventHandler(CmdCanExecute_NewStream));
        }

        private static void CmdCanExecute_NewStream(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Has two paths. Selecting the streams placeholder node opens an editor for a new stream.
        /// Selecting a workspace runs state checks and then opens the new-stream wizard from that
        /// workspace. Any other selection does nothing.
        /// </summary>
        private static void CmdExecuted_NewStream(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is TreeView)
            {
                TreeView tree = (TreeView)param;
                TreeItem ti = (TreeItem)tree.SelectedItem;

                if (ti != null && ti.Handle == ScmTreeItem.StreamsDummyHandle)
                {
                    // The editor data is created for a new item and attached to a controller
                    // obtained for the tree before the tabbed editor is shown.
                    WorkspaceEditorData data = new WorkspaceEditorData(true);
                    RtcEditViewController vController = RtcEditorManager.DefaultInstance.GetControllerForNew(tree, WorkspaceEditViewControllerFactory.DefaultInstance);
                    vController.SetEditorData(data);

                    // The repository is pre-filled only when the placeholder sits under a project
                    // area; under any other parent it is left unset.
                    if (ti.Parent.Handle is ProjectAreaWorkingCopy)
                    {
                        data.InitialRepositoryForNewStream = (ti.Parent.Handle as ProjectAreaWorkingCopy).Parent;
                    }

                    vController.CreateTabbedEditor(SCMUILibraryResources.STREAM_CAPTION, SCMImageCollection.GetImageUri("stream_obj.gif"), null);

                    return;
                }

                if (ti != null && ti.Handle is WorkspaceWorkingCopy)
                {
                    WorkspaceWorkingCopy wwc = ti.Handle as WorkspaceWorkingCopy;
                    com.ibm.team.scm.Workspace workspace = wwc.DTO;

                    // Active change sets block the command with an error and no choice. The softer
                    // states only ask for confirmation, and they are checked in order: incoming or
                    // unresolved changes first, then outgoing changes. A workspace in both states
                    // therefore sees two prompts, and any answer other than OK stops the command.
                    bool hasActiveChangeSets = WorkspaceOperationHandlerUtils.HasActiveChangeSets(wwc);
                    if (hasActiveChangeSets)
                    {
                        MessageDialog.Error(tree, SCMUILibraryResources.UNABLE_TO_CREATE_STREAM_TITLE, SCMUILibraryResources.UNABLE_TO_CREATE_STREAM_WORKSPACE_HAS_ACTIVE_CHANGESETS);
                        return;
                    }

                    bool hasPendingChanges = WorkspaceOperationHandlerUtils.HasIncomingChanges(wwc);
                    // Incoming and unresolved changes share one confirmation prompt.
                    hasPendingChanges = hasPendingChanges || WorkspaceOperationHandlerUtils.HasUnresolvedChanges(wwc);
                    if (hasPendingChanges)
                    {
                        MessageBoxResult res = MessageDialog.OkCancel(tree, SCMUILibraryResources.CONFIRM_CREATE_STREAM_TITLE, SCMUILibraryResources.CONFIRM_CREATE_STREAM_WORKSPACE_HAS_PENDING_CHANGES, MessageBoxResult.OK);
                        if (res != MessageBoxResult.OK)
                            return;
                    }

                    // The same flag is reused and overwritten here, so this prompt depends only on
                    // outgoing changes.
                    hasPendingChanges = WorkspaceOperationHandlerUtils.HasOutgoingChanges(wwc);
                    if (hasPendingChanges)
                    {
                        MessageBoxResult res = MessageDialog.OkCancel(tree, SCMUILibraryResources.CONFIRM_CREATE_STREAM_TITLE, SCMUILibraryResources.CONFIRM_CREATE_STREAM_WORKSPACE_HAS_UNDELIVERED_CHANGES, MessageBoxResult.OK);
                        if (res != MessageBoxResult.OK)
                            return;
                    }

                    // Reached only when no change sets are active and every shown prompt was
                    // confirmed.
                    NewStreamWizardController wc = new NewStreamWizardController(tree, workspace, false);
                    wc.Show();
                }
            }
        }

        private static void CmdCanExecute_RefreshStream(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Needs a CustomTreeView so that multi-selection is available; a plain TreeView parameter
        /// does nothing. One OnStreamRefreshed event is raised for each selected stream node, and
        /// entries that are not TreeItems or are not streams are skipped.
        /// </summary>
        private static void CmdExecuted_RefreshStream(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)param;
                List<Object> selectedItems = tree.GetSelectedItems();
                foreach (Object obj in selectedItems)
                {
                    if (obj is TreeItem)
                    {
                        TreeItem sti = obj as TreeItem;
                        if (sti.Handle is StreamWorkingCopy)
                        {
                            ScmEventMediator.DefaultInstance.OnStreamRefreshed(tree, sti.Handle as StreamWorkingCopy);
                        }
                    }
                }
            }
        }

        private static void CmdCanExecute_RefreshStreams(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Acts on the streams placeholder node and raises a single OnStreamsRefreshed event for
        /// the project area above it.
        /// </summary>
        private static void CmdExecuted_RefreshStreams(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is TreeView)
            {
                TreeView tree = (TreeView)param;
                TreeItem ti = (TreeItem)tree.SelectedItem;

                if (ti != null && ti.Handle == ScmTreeItem.StreamsDummyHandle)
                {
                    // The placeholder must have a parent item here, because its Handle is read
                    // without a null check.
                    TreeItem streamsParentTI = ti.Parent;
                    // If the parent node is not a project area, no event is raised.
                    if (streamsParentTI.Handle is com.ibm.team.process.common.ProjectAreaWorkingCopy)
                    {
                        ScmEventMediator.DefaultInstance.OnStreamsRefreshed(tree, streamsParentTI.Handle as ProjectAreaWorkingCopy);
                    }
                }
            }
        }

        private static void CmdCanExecute_RefreshWorkspace(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Works like the stream refresh: it needs a CustomTreeView and raises one
        /// OnWorkspaceRefreshed event for each selected workspace node, skipping other nodes.
        /// </summary>
        private static void CmdExecuted_RefreshWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;


            if (param is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)param;
                List<Object> selectedItems = tree.GetSelectedItems();

                foreach (Object obj in selectedItems)
                {
                    if (obj is TreeItem)
                    {
                        TreeItem wti = obj as TreeItem;
                        if (wti.Handle is com.ibm.team.scm.common.WorkspaceWorkingCopy)
                        {
                            ScmEventMediator.DefaultInstance.OnWorkspaceRefreshed(tree, wti.Handle as WorkspaceWorkingCopy);
                        }
                    }
                }
            }
        }

        private static void CmdCanExecute_RefreshWorkspaceGroup(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Refreshes the workspace group of a single repository; it fires only when the selected
        /// node's handle is the repository itself.
        /// </summary>
        private static void CmdExecuted_RefreshWorkspaceGroup(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is TreeView)
            {
                TreeView tree = (TreeView)param;
                TreeItem ti = (TreeItem)tree.SelectedItem;

                if (ti != null && ti.Handle is ITeamRepository)
                {
                    ScmEventMediator.DefaultInstance.OnWorkspaceGroupRefreshed(tree, ti.Handle as ITeamRepository);
                }
            }
        }

        private static void CmdCanExecute_RefreshWorkspaceGroups(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Fires when the selected node's handle is a DummyHandle. The event carries no repository,
        /// so the subscribers decide what to reload.
        /// </summary>
        private static void CmdExecuted_RefreshWorkspaceGroups(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;

            if (param is TreeView)
            {
                TreeView tree = (TreeView)param;
                TreeItem ti = (TreeItem)tree.SelectedItem;

                if (ti != null && ti.Handle is com.ibm.team.process.ui.internalimpl.DummyHandle)
                {
                    ScmEventMediator.DefaultInstance.OnWorkspaceGroupsRefreshed(tree);
                }
            }
        }
    }
}
