using System;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.common;



namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// The wrapper implementation of a Component.
    /// </summary>
    public class ComponentWrapper : Wrapper
    {
        private readonly String repositoryURL;
        private readonly WorkspaceWrapper workspaceWrapper;
        private readonly String componentId;
        private readonly String componentName;
        private readonly Value describingDTO;
        private readonly String workspaceId;
        /// <summary>
        /// Never assigned in the shown constructors, so it stays null.
        /// </summary>
        private readonly SourceArtifactVisibility sourceArtifactVisibility;
        private readonly com.ibm.team.scm.rich.rest.dto.ScmComponent2 scmComp;

        /// <summary>
        /// Generic constructor for the ComponentWrapper given a WorkspaceWrapper, componentId, 
        /// componentName, and DTO descibingDTO.
        /// Each change set is parented to a component and a stream/workspace.
        /// </summary>
        /// <param name="workspaceWrapper">The workspace wrapper usually containing state from the stream or workspace</param>
        /// <param name="componentId">The id of the component in the workspace</param>
        /// <param name="componentName">The name of the component</param>
        /// <param name="describingDTO">The describing Value that is needed for an operation with this component.</param>
        public ComponentWrapper(WorkspaceWrapper workspaceWrapper, String componentId, String componentName, Value describingDTO) : base()
        {
            AssertNotNull("workspaceWrapper", workspaceWrapper);
            AssertNotNullOrEmpty("componentId", componentId);
            AssertNotNullOrEmpty("componentName", componentName);

            this.workspaceId = workspaceWrapper.ItemId;
            this.repositoryURL = workspaceWrapper.RepositoryURL;
            this.workspaceWrapper = workspaceWrapper;
            this.componentId = componentId;
            this.componentName = componentName;
            this.describingDTO = describingDTO;
        }

        /// <summary>
        /// Generic constructor for the ComponentWrapper given a repository URL, componentId, 
        /// componentName, and DTO descibingDTO, without a stream or workspace.
        /// </summary>
        /// <param name="repositoryURL">The repository URL of the component</param>
        /// <param name="componentId">The id of the component in the workspace</param>
        /// <param name="componentName">The name of the component</param>
        /// <param name="describingDTO">The describing Value that is needed for an operation with this component.</param>
        public ComponentWrapper(String repositoryURL, String componentId, String componentName, Value describingDTO):this(repositoryURL, componentId, componentName, null, describingDTO)
        {
        }


        /// <summary>
        /// No workspace wrapper is kept here. The workspace id may be null.
        /// </summary>
        public ComponentWrapper(String repositoryURL, String componentId, String componentName, String workspaceId, Value describingDTO)
        {
            AssertNotNull("repositoryURL", repositoryURL);
            AssertNotNullOrEmpty("componentId", componentId);
            AssertNotNullOrEmpty("componentName", componentName);

            this.workspaceId = workspaceId;            
            this.repositoryURL = repositoryURL;
            this.componentId = componentId;
            this.componentName = componentName;
            this.describingDTO = describingDTO;
        }

        /// <summary>
        /// Constructor for creating a component working copy from the RESTful client interface.
        /// </summary>
        public ComponentWrapper(String repositoryURL, String componentId, String componentName, Value describingDTO, com.ibm.team.scm.rich.rest.dto.ScmComponent2 scmComp)
            : this(repositoryURL, componentId, componentName, describingDTO)
        {
            this.scmComp = scmComp;
        }

        /// <summary>
        /// Copy constructor, copies the given wrapper info into this component wrapper including the backing crud object from the given wrapper. 
        /// </summary>
        public ComponentWrapper(ComponentWrapper wrapper) :this(wrapper.repositoryURL, wrapper.componentId, wrapper.componentName, wrapper.workspaceId, wrapper.describingDTO)
        {
            this.workspaceWrapper = wrapper.workspaceWrapper;
            this.scmComp = wrapper.scmComp;

        }

        /// <summary>
        /// Gives back the sourceArtifactVisibility.
        /// </summary>
        public SourceArtifactVisibility SourceArtifactVisibility
        {
            get
            {
                return sourceArtifactVisibility;
            }
        }

        /// <summary>
        /// Represents the Component DTO
        /// </summary>
        public com.ibm.team.scm.rich.rest.dto.ScmComponent2 ScmComponent
        {
            get
            {
                return scmComp;
            }
        }

        /// <summary>
        /// Gets the repository URL of the containing Repository
        /// </summary>
        public override String RepositoryURL
        {
            get {
                return repositoryURL;
            }
        }

        /// <summary>
        /// Gets the workspace id of the containing workspace
        /// </summary>
        public String WorkspaceId
        {
            get
            {
                return workspaceId;
            }
        }

        /// <summary>
        /// Gets the workspace wrapper of the containing workspace, the value maybe NULL if
        /// the wrapper is not associated with an iteration plan.
        /// </summary>
        public WorkspaceWrapper WorkspaceWrapper 
        {
            get
            {
                return workspaceWrapper;
            }
        }

        /// <summary>
        /// Gets the component id.
        /// </summary>
        public String ComponentId
        {
            get
            {
                return componentId;
            }
        }

        /// <summary>
        /// Gets the name of the component wrapper.
        /// </summary>
        public String ComponentName
        {
            get {
                return componentName;
            }
        }

        public Value DescribingDTO
        {
            get
            {
                return describingDTO;
            }
        }
    }
}
