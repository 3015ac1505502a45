using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.util;

using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;

using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.operations;

using com.ibm.team.workitem.common;
using com.ibm.team.workitem.ui.dialogs.workitemselection;

using Microsoft.VisualStudio.Shell;

using TreeItem = com.ibm.team.filesystem.ui.TreeItem;
namespace com.ibm.team.scm.workitem.handlers
{
    /// <summary>
    /// Represents the Check-in and associate work item handler
    /// </summary>
    public class CheckInAndAssociateWorkItemHandler : CheckInAbstractHandler
    {
        private readonly PendingChangesControl control;
        private readonly NodeType nodeType;

        private readonly List<FileItemWrapper> unresolvedFileNodeWrappers;
        private readonly List<PcUnresolvedFolderNodeWrapper> unresolvedFolderNodeWrappers;
        private readonly List<PcUnresolvedNodeWrapper> unresolvedNodeWrappers;
        
        private readonly String repositoryURL;

        /// <summary>
        /// Shared setup for the public constructors. Exactly one of the three wrapper lists is set
        /// by the public constructor used, and nodeType must match it, because CreateOperation and
        /// EvaluateCanExecute read only the list for that node type.
        /// </summary>
        private CheckInAndAssociateWorkItemHandler(PendingChangesControl control, NodeType nodeType)
            : base(control, ScmWorkItemCommands.CheckInAndAssociateWorkItem)
        {
            this.control = control;
            this.nodeType = nodeType;
        }

        /// <summary>
        ///Initializes a handler with the specified control and node type and the list of unresolved nodes
        /// </summary>
        /// <param name="control">Pending Changes View</param>
        /// <param name="nodeType">node type that we are interested in</param>
        /// <param name="unresolvedNodeWrappers">list of node wrappers </param>
        public CheckInAndAssociateWorkItemHandler(PendingChangesControl control, NodeType nodeType, List<PcUnresolvedNodeWrapper> unresolvedNodeWrappers)
            : this(control, nodeType)
        {
            this.unresolvedNodeWrappers = unresolvedNodeWrappers;
            // The repository URL is taken from the first wrapper, so an empty list throws here.
            // All later change sets are tagged with this single URL, which is why
            // EvaluateCanExecute rejects wrappers from different repositories.
            this.repositoryURL = this.unresolvedNodeWrappers[0].RepositoryURL;
        }

        /// <summary>
        ///Initializes a handler with the specified control and node type and the list of unresolved folder node wrappers
        /// </summary>
        /// <param name="control">Pending Changes View</param>
        /// <param name="nodeType">node type that we are interested in</param>
        /// <param name="unresolvedFolderNodeWrappers">list of unresolved folder node wrappers </param>
        public CheckInAndAssociateWorkItemHandler(PendingChangesControl control, NodeType nodeType, List<PcUnresolvedFolderNodeWrapper> unresolvedFolderNodeWrappers)
            : this(control, nodeType)
        {
            this.unresolvedFolderNodeWrappers = unresolvedFolderNodeWrappers;
            // Same rule as the unresolved-node constructor: the list must be non-empty, and its
            // first entry sets the repository for every committed change set.
            this.repositoryURL = this.unresolvedFolderNodeWrappers[0].RepositoryURL;
        }

        /// <summary>
        ///Initializes a handler with the specified control and node type and the list of unresolved file node wrappers
        /// </summary>
        /// <param name="control">Pending Changes View</param>
        /// <param name="nodeType">node type that we are interested in</param>
        /// <param name="unresolvedFileNodeWrappers">list of unresolved file node wrappers </param>
        public CheckInAndAssociateWorkItemHandler(PendingChangesControl control, NodeType nodeType, List<FileItemWrapper> unresolvedFileNodeWrappers)
            : this(control, nodeType)
        {
            this.unresolvedFileNodeWrappers = unresolvedFileNodeWrappers;
            // Same rule as the other constructors: the list must be non-empty, and its first entry
            // sets the repository for every committed change set.
            this.repositoryURL = this.unresolvedFileNodeWrappers[0].RepositoryURL;
        }
       
         /// <summary>
        /// Returns the action title string for the operation
        /// </summary>
        public override String ActionTitle
        {
            get { return ResourceUtil.CheckInAndAssociateWorkItemTitleStr; }
        }

        /// <summary>
        /// Returns the error message string in case the operation failed
        /// </summary>
        protected override String ErrorMessage
        {
            get { return ResourceUtil.CheckInAndAssociateWorkItemFailed; }
        }

        /// <summary>
        /// Returns null when there is nothing to check in: no selection, no check-in artifact, or
        /// an unhandled node type.
        /// </summary>
        protected override AbstractOperation CreateOperation(Object sender, ExecutedRoutedEventArgs ea)
        {
            List<ComponentArtifact> artifacts;
            List<TreeItem> selectedItems;
            CheckInArtifact artifact;

            switch (nodeType)
            {
                case NodeType.UNRESOLVED:
                    // Each unresolved node becomes a component artifact scoped to its own
                    // workspace and component, so one check-in can span several components of the
                    // same repository.
                    artifacts = new List<ComponentArtifact>(this.unresolvedNodeWrappers.Count);
                    foreach (var unresolvedNode in unresolvedNodeWrappers)
                    {
                        var wsSourceArtifact = new WorkspaceArtifact(unresolvedNode.CFA, unresolvedNode.ComponentWrapper.WorkspaceWrapper.DescribingDTO as WorkspaceSyncDTO);
                        var crSourceArtifact = new ComponentArtifact(wsSourceArtifact, unresolvedNode.ComponentWrapper.DescribingDTO as ComponentSyncDTO);
                        artifacts.Add(crSourceArtifact);
                    }
                    return new CheckInOperation(null, artifacts, null, null);

                case NodeType.UNRESOLVED_FOLDER:
                case NodeType.UNRESOLVED_FILE:
                    selectedItems = this.control.GetSelectedItems();
                    if (selectedItems == null || selectedItems.Count==0)
                    {
                        return(null);
                    }
                    // Folder and file nodes are checked in from the current tree selection, not
                    // from the wrapper lists given to the constructor.
                    artifact  = TreeItemsToArtifactsUtil.TreeItemToCheckInArtifact(selectedItems, null, false);
                    
                    if (artifact == null)
                    {
                        return (null);
                    }
                    return new CheckInOperation(null, null, artifact, null);
                    
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// The work item prompt appears only after a successful, uncancelled check-in. Cancelled or
        /// failed runs go straight to the base handling.
        /// </summary>
        protected override void RunCompleted(AbstractOperation operation, Boolean result, Boolean cancelled, Exception error)
        {
            if (cancelled || error != null)
            {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }

            try
            {
                // The cast yields null for any other operation type, and the association step is
                // then skipped.
                var checkInOperation = operation as CheckInOperation;
                
                if (result && checkInOperation != null)
                {
                    AssociateWorkItem(checkInOperation.Result);
                }
            }
            catch (Exception e)
            {
                // A failure while associating is reported on its own. The base completion below
                // still runs, so the check-in itself is not rolled back or reported as failed.
                ExceptionHandler.HandleException(ParentControl, ActionTitle, ErrorMessage, e);
            }

            base.RunCompleted(operation, result, cancelled, error);
        }

        /// <summary>
        /// Associates a work item to all of the changesets comitted in the operation call
        /// </summary>
        /// <param name="result">check in result</param>
        private void AssociateWorkItem(com.ibm.team.filesystem.rest.client.changeset.CheckInResultDTO result)
        {
            // Nothing was committed, so no work item dialog is shown.
            if (result.ChangeSetsCommitted == null || result.ChangeSetsCommitted.Length == 0)
            {
                return;
            }

            var changeSets = new List<ChangeSetData>(result.ChangeSetsCommitted.Length);
            foreach (var uuid in result.ChangeSetsCommitted)
            {
                // Every committed change set is linked to the same chosen work items. For example,
                // 3 committed UUIDs with 2 chosen work items give 3 ChangeSetData entries paired
                // with those 2 items.
                changeSets.Add(new ChangeSetData(this.repositoryURL, uuid));
            }

            {
                var repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);
                var dialog = WorkItemSelectionDialog.GetWorkItems(this.control, repo);

                // A null or empty selection means the user cancelled the dialog. The check-in
                // stands, just without links.
                if (dialog != null && dialog.Count > 0)
                {
                    RunOperationWithProgressViewer(new AddWorkItemsOperation(changeSets, dialog));
                }
            }

        }

        protected override Boolean EvaluateCanExecute(Object sender, CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selectedItems = this.control.GetSelectedItems();
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return false;
            }

            if (!ShouldEnable(selectedItems))
            {
                return false;
            }

            switch (this.nodeType)
            {
                case NodeType.UNRESOLVED:
                    if (this.unresolvedNodeWrappers == null || this.unresolvedNodeWrappers.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        // Check all the unresolved node wrappers are coming from the same repository
                        if (this.unresolvedNodeWrappers.Count > 1)
                        {
                            String repositoryUrl = null;
                            foreach (var unresolvedNodeWrapper in this.unresolvedNodeWrappers)
                            {
                                if (repositoryUrl == null)
                                {
                                    repositoryUrl = unresolvedNodeWrapper.RepositoryURL;
                                    continue;
                                }

                                if (!repositoryUrl.Equals(unresolvedNodeWrapper.RepositoryURL))
                                {
                                    // Multi select needs to be handled when operations handlers are called
                                    // with multiple items selected.
                                    return false;
                                }
                            }
                        }
                    }
                    break;

                case NodeType.UNRESOLVED_FOLDER:
                case NodeType.UNRESOLVED_FILE:
                    // Folder and file selections must all fall under one component before this
                    // command is enabled.
                    if (!TreeItemsUtil.AreUnderOneComponent(selectedItems))
                    {
                        return (false);
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Represents all the handled node types.
        /// </summary>
        public enum NodeType
        {
            UNRESOLVED = 0,
            UNRESOLVED_FOLDER = 1, 
            UNRESOLVED_FILE = 2,
        }
    }
}
