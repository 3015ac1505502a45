/*
 * Command handler for the add-component command on a tree view. When it is constructed, it reads
 * the handle of the selected tree item and keeps the repository and workspace from it. When the
 * command runs, it opens the add-component wizard for them, so the tree selection is the only
 * input.
 */
namespace com.ibm.team.scm.ui.handlers
{
    using System;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows;
    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.scm;
    using com.ibm.team.scm.ui.wizards.addcomponent;
    using com.ibm.team.foundation.ui.wizards;
    using com.ibm.team.scm.ui.commands;
    using com.ibm.team.scm.common;
    using com.ibm.team.scm.ui.resources;
    using com.ibm.team.repository.common;

    class AddComponentCommandHandler : CommandHandler
    {
        private TreeView parent;
        private Workspace workspace;
        private ITeamRepository repository;

        /// <summary>
        /// Needs a selected item of type TreeItem, because the cast runs before any type check. A
        /// handle that is neither a workspace nor a stream working copy leaves both fields null.
        /// </summary>
        public AddComponentCommandHandler(TreeView parentUI)
            : base(parentUI, SCMUILibraryCommands.AddComponent) 
        {
            parent = parentUI;
            TreeItem item = (TreeItem) parent.SelectedItem;
            Object handle = item.Handle;
            // Workspace and stream working copies give their repository through different members,
            // Parent and Repository, but each one supplies the DTO that becomes the target
            // workspace.
            if(handle is WorkspaceWorkingCopy)
            {
                WorkspaceWorkingCopy wc = handle as WorkspaceWorkingCopy ;
                this.repository = wc.Parent;
                this.workspace = wc.DTO;
            }
            else if (handle is StreamWorkingCopy) 
            {
                StreamWorkingCopy sc = handle as StreamWorkingCopy;
                this.repository = sc.Repository;
                this.workspace = sc.DTO;
            }
        }

        public override String ActionTitle
        {
            get { return "AddComponent"; }
        }

        protected override String ErrorMessage
        {
            get
            {
                String dataString = String.Empty;
                
                return String.Format(SCMUILibraryResources.ADD_COMPONENT_FAILED_MESSAGE, dataString);
            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // If the workspace is null because the selection was not recognised, running the
            // command does nothing and no wizard opens.
            if (workspace != null)
            {
                AddComponentWizardController wizardController = new AddComponentWizardController(parent, this.repository, workspace);
                wizardController.Show();
            }
        }

    }

}
