/*
 * Describes one snapshot with readonly fields: its repository URL, the owning WorkspaceWrapper,
 * item id, name, optional comment and the BaselineSetDTO it came from. WorkspaceID and BaselineIds
 * are not stored separately. They are read through the workspace wrapper and the DTO on each
 * access, so they reflect those objects at the time of reading.
 */
using System;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// Represents the state of the Snapshot.
    /// </summary>
    public class SnapshotWrapper : Wrapper
    {
        private readonly String repositoryURL;
        private readonly WorkspaceWrapper workspaceWrapper;
        private readonly String itemId;
        private readonly String name;
        private readonly String comment;
        private readonly BaselineSetDTO describingDTO;

        /// <summary>
        /// Every argument except comment is asserted. repositoryURL and itemId must also be
        /// non-empty, while an empty name is accepted. WorkspaceID and BaselineIds dereference
        /// workspaceWrapper and describingDTO, so both must be present.
        /// </summary>
        public SnapshotWrapper(String repositoryURL, WorkspaceWrapper workspaceWrapper, String itemId, String name, String comment, BaselineSetDTO describingDTO):base()
        {
            AssertNotNullOrEmpty("repositoryURL", repositoryURL);
            AssertNotNull("workspaceWrapper", workspaceWrapper);
            AssertNotNull("DescribingDTO", describingDTO);
            AssertNotNullOrEmpty("itemId", itemId);
            AssertNotNull("name", name);

            this.repositoryURL = repositoryURL;
            this.workspaceWrapper = workspaceWrapper;
            this.itemId = itemId;
            this.name = name;
            this.comment = comment;
            this.describingDTO = describingDTO;
        }

        /// <summary>
        /// Gets the repository URL of the containing Repository
        /// </summary>
        public override String RepositoryURL
        {
            get
            {
                return repositoryURL;
            }
        }

        public WorkspaceWrapper WorkspaceWrapper
        {
            get
            {
                return workspaceWrapper;
            }
        }

        /// <summary>
        /// Gets the workspace id of the containing workspace
        /// </summary>
        public String WorkspaceID
        {
            get
            {
                return workspaceWrapper.ItemId;
            }
        }

        /// <summary>
        /// Gets the snapshot item id
        /// </summary>
        public String ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Gets the snapshot name
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the snapshot comment
        /// </summary>
        public String Comment
        {
            get
            {
                return comment;
            }
        }

        public BaselineSetDTO DescribingDTO
        {
            get
            {
                return describingDTO;
            }
        }

        public String[] BaselineIds
        {
            get
            {
                return describingDTO.BaselineItemIds;
            }
        }
    }
}
