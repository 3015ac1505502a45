using System.Collections.Generic;

using com.ibm.team.repository.common;

using com.ibm.team.filesystem.rest.client;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// Carries the inputs for a flow target change and any workspace replace that follows it. All
    /// fields start unset and are filled by the caller.
    /// </summary>
    public class FlowTargetInputObject
    {
        private bool bTargetSet;

        private ITeamRepository targetRepository;
        private ITeamRepository sourceRepository;
        private ITeamRepository oldTargetRepository;

        private bool workspaceToBeChanged;             // flag to indicate whether there are any changes to the workspace. 
        /// <summary>
        /// May equal the current active workspace id when the flow target change does not switch
        /// workspaces.
        /// </summary>
        private string activeWorkspaceItemId;          // the Id of the workspace that should be the active workspace after the flow target change and possible workspace replace operation is complete. (Could be the same as the current active workspace). 
        private WorkspaceSyncDTO workspaceToChange;    // the current 'active' workspace for the old flow target. 
        /// <summary>
        /// Optional, so it may be null; use it only when the workspace change succeeds.
        /// </summary>
        private List<ComponentSyncDTO> componentToChange;   // [optional] this list contains all of the components that need to be changed if the workspace change operation is successful.

        public bool WasTargetSet
        {
            get { return bTargetSet; }
            set { bTargetSet = value; }
        }

        public ITeamRepository TargetRepository
        {
            get { return targetRepository; }
            set { targetRepository = value; }
        }

        public ITeamRepository SourceRepository
        {
            get { return sourceRepository; }
            set { sourceRepository = value; }
        }

        public ITeamRepository OldTargetRepository
        {
            get { return oldTargetRepository; }
            set { oldTargetRepository = value; }
        }

        public bool WorkspaceToBeChanged
        {
            get { return workspaceToBeChanged; }
            set { workspaceToBeChanged = value; }
        }

        public string ActiveWorkspaceItemId
        {
            get { return activeWorkspaceItemId; }
            set { activeWorkspaceItemId = value; }
        }

        public WorkspaceSyncDTO WorkspaceToChange
        {
            get { return workspaceToChange; }
            set { workspaceToChange = value; }
        }

        public List<ComponentSyncDTO> ComponentToChange 
        {
            get { return componentToChange; }
            set { componentToChange = value; }
        }


        public FlowTargetInputObject()
        {
            ;
        }
    }
}
