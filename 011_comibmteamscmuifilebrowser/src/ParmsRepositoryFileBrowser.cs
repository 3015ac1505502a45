using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.scm.ui.filebrowser
{

    /// <summary>
    /// Class representing the parameters used to open the Repository Files view.
    /// </summary>
    public class ParmsRepositoryFileBrowser
    {
        // mandatory fields
        public ITeamRepository repository;
        /// <summary>
        /// Kind of repository item the view was opened from; required together with the repository.
        /// </summary>
        public RepositoryItemType sourceItemType; 
        
        // Workspace for the view ( optional as we might have only the component information for the view )
        public string workspaceId;
        // Component for the view
        public string componentId;

        // hint for context 
        public WrapperViewContext? ContextHint;

        // optional parameters
        public WorkspaceWrapper Workspace { get; set; }

        public ComponentWrapper Component { get; set; }

        /// <summary>
        /// Optional DTO and progress monitor passed along to whoever opens the view; the monitor
        /// may be null.
        /// </summary>
        public object describingDTO;
        public IProgressMonitor monitor;

        /// <summary>
        /// Workspace and component ids are stored as given, and either may be null when only the
        /// other is known.
        /// </summary>
        public ParmsRepositoryFileBrowser(ITeamRepository repository, string workspaceId, string componentId, RepositoryItemType sourceItemType, IProgressMonitor monitor)
        {
            this.repository = repository;
            this.workspaceId = workspaceId;
            this.componentId = componentId;
            this.sourceItemType = sourceItemType;
            this.monitor = monitor;
        }
    }
}
