using System;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.common.wrappers
{
    /// <summary>
    /// The wrapper of a symbolic link of a component in a workspace or stream.
    /// </summary>
    public class SymbolicLinkItemWrapper : ResourceWrapper
    {
        private readonly ComponentWrapper componentWrapper;
        private readonly String itemId;
        private readonly String name;
        private readonly SymbolicLink symbolicLink;
        private readonly Value describingDTO;

        /// <summary>
        /// The component and a non-empty item id are required. The link item and the DTO are
        /// optional.
        /// </summary>
        public SymbolicLinkItemWrapper(ComponentWrapper componentWrapper, String itemId, String name, SymbolicLink symbolicLink, Value describingDTO)
        {
            AssertNotNull("componentWrapper", componentWrapper);
            AssertNotNullOrEmpty("itemId", itemId);

            this.componentWrapper = componentWrapper;
            this.itemId = itemId;
            this.name = name;
            this.symbolicLink = symbolicLink;
            this.describingDTO = describingDTO;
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

        public String ItemId
        {
            get { return itemId; }
        }

        public String Name
        {
            get { return name; }
        }

        public SymbolicLink SymbolicLink
        {
            get { return symbolicLink; }
        }

        public Value DescribingDTO
        {
            get { return describingDTO; }
        }

        public override String RelativePath
        {
            get { return null; }
        }

        /// <summary>
        /// The same item as a file, at the link's state, for the views that show a file's history
        /// or content.
        /// </summary>
        public FileItemWrapper ConvertToFileItemWrapper()
        {
            return new FileItemWrapper(componentWrapper, itemId, name, symbolicLink != null ? symbolicLink.StateId : null, describingDTO)
            {
                ViewHint = ViewHint,
                ContextHint = ContextHint
            };
        }
    }
}
