/*
 * Supplies a command binding that duplicates whichever workspace or stream the wrapper holds.
 * Binding picks by IsStream: workspaces get the duplicate-workspace command, and streams get the
 * duplicate-stream command. The stream path reads the selected tree item from the command
 * parameter and opens the new-stream wizard seeded with that stream's DTO. The workspace path
 * builds a working copy from the wrapper, checks its pending changes and confirms with the user,
 * and only then opens the new-workspace wizard.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;
using System.Windows.Input;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.wizards.newstream;

namespace com.ibm.team.scm.ui.handlers
{
    public class DuplicateWorkspaceCommandHandler
    {
        private readonly WorkspaceWrapper wrapper;
        private readonly DependencyObject parent;

        public DuplicateWorkspaceCommandHandler(WorkspaceWrapper wrapper, System.Windows.DependencyObject parent)
        {
            this.wrapper = wrapper;
            this.parent = parent;
        }

        public CommandBinding Binding
        {
            get
            {
                // A null wrapper yields no binding at all.
                if (wrapper == null)
                    return null;

                if (!wrapper.IsStream)
                {
                    return new CommandBinding(SCMUILibraryCommands.DuplicateWorkspace,
                        CmdExecuted_DuplicateWorkspace,
                        CmdCanExecute_Workspace);
                }
                else
                    return new CommandBinding(SCMUILibraryCommands.DuplicateStream,
                        CmdExecuted_DuplicateStream,
                        CmdCanExecute_Stream);
            }
        }

        /// <summary>
        /// Static because it depends only on the command parameter. The command is enabled only
        /// when the parameter is a TreeView whose selected item's handle is a StreamWorkingCopy.
        /// </summary>
        static void CmdCanExecute_Stream(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is System.Windows.Controls.TreeView &&
                GetStreamWorkingCopy(e.Parameter as System.Windows.Controls.TreeView) != null;

        }

        void CmdCanExecute_Workspace(object sender, CanExecuteRoutedEventArgs e)
        {
            // The workspace command ignores the tree parameter and is enabled whenever the wrapper
            // holds a workspace.
            e.CanExecute = wrapper.Workspace != null;
        }

        void CmdExecuted_DuplicateStream(object sender, ExecutedRoutedEventArgs e)
        {
            object param = e.Parameter;
            if (param is System.Windows.Controls.TreeView)
            {
                StreamWorkingCopy stream = GetStreamWorkingCopy(param as System.Windows.Controls.TreeView);

                if (stream != null)
                {
                    new NewStreamWizardController(parent, stream.DTO, true).Show();
                }
            }
        }

        static StreamWorkingCopy GetStreamWorkingCopy(System.Windows.Controls.TreeView treeView)
        {
            // A null selection returns null. A selected object that is not a TreeItem makes the
            // cast throw.
            TreeItem item = (TreeItem)treeView.SelectedItem;
            if (item == null)
                return null;
            return item.Handle as StreamWorkingCopy;
        }

       

        void CmdExecuted_DuplicateWorkspace(object sender, ExecutedRoutedEventArgs e)
        {
            if (wrapper.Workspace != null)
            {
                // The repository is resolved from the wrapper's URL so that both the state checks
                // and the wizard use the same working copy.
                ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                WorkspaceWorkingCopy workspaceWC = new WorkspaceWorkingCopy(repository, wrapper.Workspace);
                bool hasChangeSets = WorkspaceOperationHandlerUtils.HasActiveChangeSets(workspaceWC);
                // Active change sets stop the duplication with an error, and the user cannot
                // choose to continue.
                if (hasChangeSets)
                {
                    MessageDialog.Error(parent, SCMUILibraryResources.UNABLE_TO_CREATE_WORKSPACE,
                                    SCMUILibraryResources.UNABLE_TO_DUPLICATE_WORKSPACE_HAS_ACTIVE_CHANGESETS);
                    return;
                }
                // Incoming and unresolved changes share one confirmation, and outgoing changes get
                // a separate one. A workspace with both incoming and outgoing changes therefore
                // shows two prompts, and cancelling either one aborts.
                bool hasChanges = WorkspaceOperationHandlerUtils.HasIncomingChanges(workspaceWC);
                hasChanges = hasChanges || WorkspaceOperationHandlerUtils.HasUnresolvedChanges(workspaceWC);
                if (hasChanges)
                {
                    MessageBoxResult answer = MessageDialog.OkCancel(parent, SCMUILibraryResources.CONFIRM_CREATE_WORKSPACE,
                                    SCMUILibraryResources.CONFIRM_DUPLICATE_WORKSPACE_PENDING_CHANGES, MessageBoxResult.OK);
                    if (answer != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                hasChanges = WorkspaceOperationHandlerUtils.HasOutgoingChanges(workspaceWC);
                if (hasChanges)
                {
                    MessageBoxResult answer = MessageDialog.OkCancel(parent, SCMUILibraryResources.CONFIRM_CREATE_WORKSPACE,
                        SCMUILibraryResources.CONFIRM_CREATE_STREAM_WORKSPACE_HAS_UNDELIVERED_CHANGES, MessageBoxResult.OK);
                    if (answer != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                // The wizard is reached only after all the checks above pass or are confirmed.
                new NewRepositoryWorkspaceWizardController(parent, workspaceWC).Show();
            }
        }
    }
}
