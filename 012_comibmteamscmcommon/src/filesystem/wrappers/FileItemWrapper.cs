using System;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.common.wrappers
{
    /// <summary>
    /// The wrapper of a file of a component in a workspace or stream, at one of its states.
    /// </summary>
    public class FileItemWrapper : ResourceWrapper
    {
        private readonly ComponentWrapper componentWrapper;
        private readonly String fileItemId;
        private readonly String name;
        private readonly String fileItemStateId;
        private readonly FileItem fileItem;
        private readonly Value describingDTO;

        /// <summary>
        /// The component and a non-empty file item id are required. The state id (null for the
        /// current state) and the DTO are optional.
        /// </summary>
        public FileItemWrapper(ComponentWrapper componentWrapper, String fileItemId, String name, String fileItemStateId, Value describingDTO)
        {
            AssertNotNull("componentWrapper", componentWrapper);
            AssertNotNullOrEmpty("fileItemId", fileItemId);

            this.componentWrapper = componentWrapper;
            this.fileItemId = fileItemId;
            this.name = name;
            this.fileItemStateId = fileItemStateId;
            this.describingDTO = describingDTO;
        }

        /// <summary>
        /// The file at the state of the file item (the repository file browser's node); the item
        /// and the DTO are optional.
        /// </summary>
        public FileItemWrapper(ComponentWrapper componentWrapper, String fileItemId, String name, FileItem fileItem, Value describingDTO)
            : this(componentWrapper, fileItemId, name, fileItem != null ? fileItem.StateId : null, describingDTO)
        {
            this.fileItem = fileItem;
        }

        public override String RepositoryURL
        {
            get { return componentWrapper.RepositoryURL; }
        }

        public override String WorkspaceId
        {
            get { return componentWrapper.WorkspaceId; }
        }

        public override ComponentWrapper ComponentWrapper
        {
            get { return componentWrapper; }
        }

        public String ComponentId
        {
            get { return componentWrapper.ComponentId; }
        }

        public String FileItemId
        {
            get { return fileItemId; }
        }

        public String Name
        {
            get { return name; }
        }

        public String FileItemStateId
        {
            get { return fileItemStateId; }
        }

        public FileItem FileItem
        {
            get { return fileItem; }
        }

        public Value DescribingDTO
        {
            get { return describingDTO; }
        }

        /// <summary>
        /// The path that the describing change gives, else null.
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
