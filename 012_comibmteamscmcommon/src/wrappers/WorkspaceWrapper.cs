using System;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// Represents the wrapper for a workspace.
    /// </summary>
    public class WorkspaceWrapper : Wrapper
    {
        /// <summary>
        /// Type ids written into WrapperData to tell streams from workspaces.
        /// </summary>
        public const string TYPEID_WS = "workspace";
        public const string TYPEID_STREAM = "stream";

        private readonly String repositoryURL;
        private readonly String itemId;
        private readonly String name;
        private readonly Workspace workspace;
        private readonly Value describingDTO;
        private readonly Boolean isStream;


        /// <summary>
        /// Constructs a workspace wrapper 
        /// </summary>
        /// <param name="repositoryURL">The repository uri</param>
        /// <param name="itemId">The item id of the workspace</param>
        /// <param name="name">The name of the workspace</param>
        /// <param name="workspace">The worksapce item, if the context expand has been set with "WORKSPACE" this can be set to NULL</param>
        /// <param name="describingDTO">The workspace dto value item of the work item. Can be Stream or Workspace value</param>
        /// <param name="isStream">True if the specified wrapper maps to a stream, false for workspace</param>
        public WorkspaceWrapper(String repositoryURL, String itemId, String name, Workspace workspace, Value describingDTO, Boolean isStream):base()

        {
            AssertNotNullOrEmpty("repositoryURL", repositoryURL);
            AssertNotNullOrEmpty("itemId", itemId);
            AssertNotNull("name", name);

            this.repositoryURL = repositoryURL;
            this.itemId = itemId;
            this.name = name;
            this.workspace = workspace;
            this.describingDTO = describingDTO;
            this.isStream = isStream;
            // Every workspace and stream wrapper is marked as able to be a favorite.
            this.SupportsFavorites = true;
        }

        /// <summary>
        /// A copy constructor which creates a new workspace wrapper using the given wrapper. 
        /// </summary>
        public WorkspaceWrapper(WorkspaceWrapper wrapper):this(wrapper.repositoryURL, wrapper.itemId, wrapper.name, wrapper.workspace, wrapper.describingDTO, wrapper.isStream)
        {
        }

        /// <summary>
        /// Gets the repository (server) URL that determines where the wrapper originated from.
        /// </summary>
        public override string RepositoryURL
        {
            get {
                return repositoryURL;
            }
        }

        /// <summary>
        /// Gets the full uuid (itemId) of the workspace
        /// </summary>
        public String ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Gets the name of the workspace wrapper. 
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Returns true if this workspace wrapper maps to a stream
        /// </summary>
        public Boolean IsStream
        {
            get
            {
                return isStream;
            }
        }

        /// <summary>
        /// Gets the workspace dto value of the referenced work item. The value will only be returned
        /// if the context expand string contains a reference to "Workspace" or "Stream"
        /// </summary>
        public Workspace Workspace
        {
            get
            {
                return workspace;
            }
        }

        /// <summary>
        /// Gets the workspace crud value of the referenced work item. The value will only be returned
        /// if the context expand string contains a reference to "Workspace"
        /// </summary>
        public Value DescribingDTO
        {
            get
            {
                return describingDTO;
            }
        }

        /// <summary>
        /// The type id is derived from IsStream, so a stream is reported as "stream" and anything
        /// else as "workspace".
        /// </summary>
        public override WrapperData GetWrapperData()
        {
            return new WrapperData() { RepoURL = this.RepositoryURL, Name = this.name, ItemId = this.itemId, TypeId = isStream ? TYPEID_STREAM : TYPEID_WS };
        }
    }
}
