using System;

using com.ibm.team.foundation.core.operations;

using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.workitem.operations
{
    /// <summary>
    /// Helper class to store changeset data like repository URL, workspace and changeset item ids 
    /// and associated work item ID.
    /// </summary>
    public class ChangeSetData
    {
        /// <summary>
        /// The URL of the repository that contains this change set. 
        /// </summary>
        public String RepositoryURL { get; private set; }

        /// <summary>
        /// The item ID of the workspace that contains this change set. 
        /// </summary>
        public String WorkspaceItemID { get; private set; }

        /// <summary>
        /// The item ID of the target workspace for this change set.
        /// </summary>
        public String TargetWorkspaceItemID { get; private set; }

        /// <summary>
        /// The item ID of this change set. 
        /// </summary>
        public String ChangeSetItemID { get; private set; }

        /// <summary>
        /// The ChangeSet's associated workitem.
        /// </summary>
        public WorkItemSyncDTO[] WorkItems { get; private set; }

        /// <summary>
        /// The ChangeSet's associated workitem.
        /// </summary>
        public com.ibm.team.scm.rest.dto.ReasonDTO[] ReasonDTOs { get; private set; }

        public ChangeSetData(String repositoryURL, String workspaceItemID, String targetWorkspaceItemID, String changeSetItemID, WorkItemSyncDTO[] workItemsSyncDTOs)
        {
            this.RepositoryURL = repositoryURL;
            this.WorkspaceItemID = workspaceItemID;
            this.TargetWorkspaceItemID = targetWorkspaceItemID;
            this.ChangeSetItemID = changeSetItemID;
            this.WorkItems = workItemsSyncDTOs;
            this.ReasonDTOs = null;
        }

        public ChangeSetData(String repositoryURL, String workspaceItemID, String targetWorkspaceItemID, String changeSetItemID, com.ibm.team.scm.rest.dto.ReasonDTO[] reasonDTOs)
        {
            this.RepositoryURL = repositoryURL;
            this.WorkspaceItemID = workspaceItemID;
            this.TargetWorkspaceItemID = targetWorkspaceItemID;
            this.ChangeSetItemID = changeSetItemID;
            this.ReasonDTOs = reasonDTOs;
            this.WorkItems = null;
        }

        /// <summary>
        /// Used right after check-in, when only the repository and change set id are known. The
        /// workspace ids stay null.
        /// </summary>
        public ChangeSetData(String repositoryURL,  String changeSetItemID)
        {
            this.RepositoryURL = repositoryURL;
            this.ChangeSetItemID = changeSetItemID;
            this.WorkItems = null;
            this.ReasonDTOs = null;
        }

        public Boolean HasWorkItems
        {
            // True when either the sync DTOs or the reason DTOs hold at least one entry. Both null
            // means no associated work items.
            get { return (WorkItems != null && WorkItems.Length > 0) || (ReasonDTOs != null && ReasonDTOs.Length > 0); }
        }

    }

    /// <summary>
    /// Helper class to store work item data like repository URL and either the work item sync DTO or the work item location.
    /// </summary>
    public class WorkItemData
    {
        public String RepositoryURL { get; private set; }

        public WorkItemSyncDTO WorkItemSyncDTO { get; private set; }

        public String WorkItemLocation { get; private set; }

        public WorkItemData(String repositoryURL, WorkItemSyncDTO workItemSyncDTO)
        {
            this.RepositoryURL = repositoryURL;
            this.WorkItemSyncDTO = workItemSyncDTO;
            this.WorkItemLocation = null;
        }

        public WorkItemData(String repositoryURL, String workItemLocation)
        {
            this.RepositoryURL = repositoryURL;
            this.WorkItemLocation = workItemLocation;
            this.WorkItemSyncDTO = null;
        }
    }

}
