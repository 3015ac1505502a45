using System;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.common.wrappers
{
    /// <summary>
    /// The unresolved node of a component in the pending changes of a sandbox (cfa).
    /// </summary>
    public class PcUnresolvedNodeWrapper : Wrapper
    {
        public PcUnresolvedNodeWrapper(ComponentWrapper componentWrapper, String cfa)
        {
            AssertNotNull("componentWrapper", componentWrapper);
            ComponentWrapper = componentWrapper;
            CFA = cfa;
        }

        public ComponentWrapper ComponentWrapper { get; private set; }

        /// <summary>
        /// The sandbox whose pending changes the node belongs to.
        /// </summary>
        public String CFA { get; private set; }

        public override String RepositoryURL
        {
            get { return ComponentWrapper.RepositoryURL; }
        }
    }

    /// <summary>
    /// A folder of unresolved changes in the pending changes; Folder is null when the node is
    /// not one (the wrapper then stands for its component's unresolved changes).
    /// </summary>
    public class PcUnresolvedFolderNodeWrapper : PcUnresolvedNodeWrapper
    {
        public PcUnresolvedFolderNodeWrapper(ComponentWrapper componentWrapper, UnresolvedFolderSyncDTO folder, String cfa)
            : base(componentWrapper, cfa)
        {
            Folder = folder;
        }

        public UnresolvedFolderSyncDTO Folder { get; private set; }
    }

    /// <summary>
    /// A folder of changes of a change set in the pending changes; Folder is null when the node is
    /// not one.
    /// </summary>
    public class PcChangeFolderNodeWrapper : Wrapper
    {
        public PcChangeFolderNodeWrapper(ChangeSetWrapper changeSetWrapper, ChangeFolderSyncDTO folder)
        {
            AssertNotNull("changeSetWrapper", changeSetWrapper);
            ChangeSetWrapper = changeSetWrapper;
            Folder = folder;
        }

        public ChangeSetWrapper ChangeSetWrapper { get; private set; }

        public ChangeFolderSyncDTO Folder { get; private set; }

        public override String RepositoryURL
        {
            get { return ChangeSetWrapper.RepositoryURL; }
        }
    }

    /// <summary>
    /// A work item of a change set in the pending changes; ChangeSetWrapper is null when the
    /// node is not below one.
    /// </summary>
    public class PcWorkItemWrapper : Wrapper
    {
        private readonly ComponentWrapper componentWrapper;

        public PcWorkItemWrapper(ComponentWrapper componentWrapper, ChangeSetWrapper changeSetWrapper, WorkItemSyncDTO workItemSyncDTO, String cfa)
        {
            AssertNotNull("componentWrapper", componentWrapper);
            this.componentWrapper = componentWrapper;
            ChangeSetWrapper = changeSetWrapper;
            WorkItemSyncDTO = workItemSyncDTO;
            CFA = cfa;
        }

        public ChangeSetWrapper ChangeSetWrapper { get; private set; }

        public WorkItemSyncDTO WorkItemSyncDTO { get; private set; }

        public String CFA { get; private set; }

        public override String RepositoryURL
        {
            get { return componentWrapper.RepositoryURL; }
        }

        public String WorkspaceItemID
        {
            get { return componentWrapper.WorkspaceId; }
        }

        /// <summary>
        /// The flow target of the component's workspace, from the component's sync DTO.
        /// </summary>
        public String TargetWorksapceItemID
        {
            get
            {
                ComponentSyncDTO component = componentWrapper.DescribingDTO as ComponentSyncDTO;
                return component == null ? null : component.TargetWorkspaceItemId;
            }
        }
    }

    /// <summary>
    /// A change request (an OSLC link) of a change set in the pending changes.
    /// </summary>
    public class PcChangeRequestWrapper : Wrapper
    {
        public PcChangeRequestWrapper(OslcLinkDTO link)
        {
            AssertNotNull("link", link);
            Link = link;
        }

        public OslcLinkDTO Link { get; private set; }

        public override String RepositoryURL
        {
            get { return Link.RepositoryUrl; }
        }
    }

    /// <summary>
    /// A lock on a file of a component in a stream.
    /// </summary>
    public class LockWrapper : Wrapper
    {
        private readonly String repositoryURL;

        public LockWrapper(String repositoryURL, String fileItemId, String fileName, String componentItemId, String streamItemId)
        {
            AssertNotNullOrEmpty("repositoryURL", repositoryURL);
            AssertNotNullOrEmpty("fileItemId", fileItemId);
            this.repositoryURL = repositoryURL;
            FileItemId = fileItemId;
            FileName = fileName;
            ComponentItemId = componentItemId;
            StreamItemId = streamItemId;
        }

        public override String RepositoryURL
        {
            get { return repositoryURL; }
        }

        public String FileItemId { get; private set; }

        public String FileName { get; private set; }

        public String ComponentItemId { get; private set; }

        public String StreamItemId { get; private set; }
    }
}
