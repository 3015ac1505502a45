using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// This wrapper represents a changeset that resides on a stream.
    /// </summary>
    public partial class ChangeSetWrapper : Wrapper
    {

        
        /// <summary>
        /// CS_URI_FRG is not referenced in this class.
        /// </summary>
        private const string CS_URI_FRG = "resource/itemOid/com.ibm.team.scm.ChangeSet/{1}";
        private const string WS_PARM = "?workspace={0}";
        private const string CS_URI1 = "{0}resource/itemOid/com.ibm.team.scm.ChangeSet/{1}";
        private const string CS_URI2 = "{0}/resource/itemOid/com.ibm.team.scm.ChangeSet/{1}";

        private string changeSetId;
        private string changeSetComment;
        private string creatorName;
        private string creatorId;
        private string lastModificationDate;

        private ChangeSet changeSetItem;

        private string componentId;
        private string componentName;
        private string workspaceId;
        private string repositoryURL;

        private readonly ComponentWrapper componentWrapper;

        /// <summary>
        /// Constructs a ChangeSetWrapper.
        /// All changeset wrappers must either be associated with a stream or an offline workspace.
        /// </summary>
        /// <param name="componentWrapper">The wrapper of the component that contains the changeset.</param>
        /// <param name="changeSetId">the item id of the changeset this wrapper should track.</param>
        /// <param name="changeSetComment">The comment post-added to the changeset</param>
        /// <param name="creatorId">The id of the creator of this changeset</param>
        /// <param name="creatorName">The name of the creator of this changeset</param>
        /// <param name="lastDateModified">The last date this changeset was modified on</param>
        /// <param name="changeSetItem">The full changeset item, maybe be null. </param>
        /// <param name="context">The wrapper context that holds the information where the wrapper originated from.</param>
        /// <param name="workItems">The items associated with this changeset, maybe be null or empty.</param>

        public ChangeSetWrapper(ComponentWrapper componentWrapper, string changeSetId, string changeSetComment, String creatorId, string creatorName, string lastDateModified, ChangeSet changeSetItem, WrapperContext context, List<WorkItemDataInChangeset> workItems)
            : base()
        {

            AssertNotNull("componentWrapper", componentWrapper);
            AssertNotNullOrEmpty("changeSetId", changeSetId);
            // This overload keeps the component wrapper. The other overload leaves it null.
            this.componentWrapper = componentWrapper;
           

            SetChangeSetWrapperFields(
                componentWrapper.RepositoryURL,
                componentWrapper.WorkspaceId,
                componentWrapper.ComponentId,
                componentWrapper.ComponentName,
                changeSetId,
                changeSetComment,
                creatorId,
                creatorName,
                lastDateModified,
                changeSetItem,
                context,
                workItems);
        }


        /// <summary>
        /// Used when no component wrapper exists. The URL may be empty but not null. The workspace
        /// and component values are not checked.
        /// </summary>
        public ChangeSetWrapper(string repositoryURL, string workspaceId, string componentId, string componentName, string changeSetId, string changeSetComment, String creatorId, string creatorName, string lastDateModified, ChangeSet changeSetItem, WrapperContext context, List<WorkItemDataInChangeset> workItems)
        {
            AssertNotNull("repositoryURL", repositoryURL);
            AssertNotNullOrEmpty("changeSetId", changeSetId);
            this.componentWrapper = null;

            SetChangeSetWrapperFields(
                repositoryURL,
                workspaceId,
                componentId,
                componentName,
                changeSetId,
                changeSetComment,
                creatorId,
                creatorName,
                lastDateModified,
                changeSetItem,
                context,
                workItems);
        }

        /// <summary>
        /// Shared by both constructors, so that the fields are always filled in the same way.
        /// </summary>
        private void SetChangeSetWrapperFields(string repositoryUri, string workspaceId, string compId, string compName, string changesetId, string changesetComment, String creatorId, string creatorName, string lastDateModified, ChangeSet changesetItem, WrapperContext context, List<WorkItemDataInChangeset> workItems)
        {
            this.repositoryURL = repositoryUri;
            this.workspaceId = workspaceId;
            this.componentId = compId;
            this.componentName = compName;
            this.changeSetId = changesetId;
            this.changeSetComment = changesetComment;            
            this.changeSetItem = changesetItem;
            this.ContextHint = context;
            this.creatorId = creatorId;
            this.creatorName = creatorName;
            this.lastModificationDate = lastDateModified;
            this.WorkItems = workItems;
        }

        /// <summary>
        /// Returns the full url of the repository the wrapper originated from.
        /// </summary>
        public override string RepositoryURL
        {
            get { return repositoryURL; }
        }

        public string WorkspaceId
        {
            get { return workspaceId; }
        }

        /// <summary>
        /// Returns the component the changeset is contained in. 
        /// </summary>
        public string ComponentId
        {
            get { return componentId; }
        }

        /// <summary>
        /// Returns the item id of the the changeset
        /// </summary>
        public string ChangeSetId
        {
            get { return changeSetId; }
        }

        /// <summary>
        /// Returns the comment posted by the author afdter the changeset has been created
        /// </summary>
        public string ChangeSetComment
        {
            get { return changeSetComment; }
        }

        public List<WorkItemDataInChangeset> WorkItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the component the changeset is contained in.
        /// </summary>
        public string ComponentName
        {
            get { return componentName; }
        }

        /// <summary>
        /// Returns the name of the the creator of the changeste.
        /// </summary>
        public string CreatorName
        {
            get { return creatorName; }
        }

        /// <summary>
        /// Returns the id of the creator of the changeste.
        /// </summary>
        public String CreatorId
        {
            get { return creatorId; }
        }

        /// <summary>
        /// Returns the date this changeset has been last modified on. If the wrapper has been obtained with a restricted expand 
        /// context, this value may return null.
        /// </summary>      
        public String LastModificationDate
        {
            get { return lastModificationDate; }
        }

        /// <summary>
        /// Returns the full changeset item. If the wrapper has been obtained with a restricted expand context, this value may return null.
        /// </summary>
        public ChangeSet ChangeSetItem
        {
            get { return changeSetItem; }
        }

        /// <summary>
        /// Returns the component wrapper for this change set wrapper.
        /// Maybe be null, if a direct query was used to obtain this changeset wrapper.
        /// </summary>
        public ComponentWrapper ComponentWrapper
        {
            get { return componentWrapper; }
        }

       
        public string GetWebURI()
        {
            string uri;
            if (RepositoryURL.EndsWith("/"))
            {
                uri = string.Format(CS_URI1, RepositoryURL, ChangeSetId);
            }
            else
            {
                uri = string.Format(CS_URI2, RepositoryURL, ChangeSetId);
            }
            if (!String.IsNullOrEmpty(workspaceId))
            {
                uri += string.Format(WS_PARM, workspaceId);
            }
            return uri;
        }
      
    }
}
