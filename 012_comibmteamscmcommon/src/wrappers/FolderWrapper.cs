using System;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// Implementation of the Folder wrapper
    /// </summary>
    public class FolderWrapper : ResourceWrapper
    {
        private readonly ComponentWrapper componentWrapper;
        private readonly String folderId;
        private readonly Folder folderItem;
        private readonly Value describingDTO;

        /// <summary>
        /// The component and a non-empty folder id are required. The item and the DTO are optional.
        /// </summary>
        public FolderWrapper(ComponentWrapper componentWrapper, String folderId, Folder folderItem, Value describingDTO) : base()
        {
            AssertNotNull("componentWrapper", componentWrapper);
            AssertNotNullOrEmpty("folderId", folderId);

            this.componentWrapper = componentWrapper;
            this.folderId = folderId;
            this.folderItem = folderItem;
            this.describingDTO = describingDTO;
        }

        /// <summary>
        /// Gets the repository URL of the containing Repository
        /// </summary>
        public override String RepositoryURL
        {
            get
            {
                return componentWrapper.RepositoryURL;
            }
        }

        /// <summary>
        /// Gets the workspace id of the containing workspace
        /// </summary>
        public override String WorkspaceId
        {
            get
            {
                return componentWrapper.WorkspaceId;
            }
        }

        /// <summary>
        /// Gets the containing component id.
        /// </summary>
        public String ComponentId
        {
            get
            {
                return componentWrapper.ComponentId;
            }
        }

        /// <summary>
        /// Gets the owning component wrapper of the folder.
        /// </summary>
        public override ComponentWrapper ComponentWrapper
        {
            get
            {
                return componentWrapper;
            }
        }

        /// <summary>
        /// Gets the id of the folder.
        /// </summary>
        public String FolderId
        {
            get
            {
                return folderId;
            }
        }

        public Folder FolderItem
        {
            get
            {
                return folderItem;
            }
        }

        public Value DescribingDTO
        {
            get
            {
                return describingDTO;
            }
        }

        /// <summary>
        /// Attempts to resolve the relative path of a folder 
        /// </summary>
        public override String RelativePath
        {
            get
            {
                if (describingDTO is LocalChangeSyncDTO)
                    return (describingDTO as LocalChangeSyncDTO).Path;
                if (describingDTO is ChangeSyncDTO)
                    return (describingDTO as ChangeSyncDTO).PathHint;
                return null;
            }
        }
    }
}
