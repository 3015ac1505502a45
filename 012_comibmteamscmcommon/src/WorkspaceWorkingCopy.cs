/*
 * Pairs a workspace's Workspace DTO with its parent repository, both freely settable, and derives
 * a display string for the workspace's visibility. DisplayVisibility is recomputed each time
 * WorkspaceVisibility is assigned, and it becomes null when WorkspaceVisibility is set to null.
 */
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// The workspacewrapper implmentation
    /// </summary>
    public class WorkspaceWorkingCopy
    {
        private ITeamRepository parentRepository;
        private Workspace workspaceDTO;

        /// <summary>
        /// Writing this public field directly bypasses the property setter, so DisplayVisibility
        /// keeps its previous value.
        /// </summary>
        public SourceArtifactVisibility workspaceVisibility;

        /// <summary>
        /// Value of the parent repository
        /// </summary>
        public ITeamRepository Parent
        {
            get { return parentRepository; }
            set { parentRepository = value; }
        }

        /// <summary>
        /// DTO object of the Workspace
        /// </summary>
        public Workspace DTO
        {
            get { return workspaceDTO; }
            set { workspaceDTO = value; }
        }

        public WorkspaceWorkingCopy(ITeamRepository repository, Workspace dto)
        {
            this.Parent = repository;
            this.DTO = dto;
        }

        /// <summary>
        /// Uses the same lookup as StreamWorkingCopy, so an unrecognised visibility key also leaves
        /// DisplayVisibility null.
        /// </summary>
        public SourceArtifactVisibility WorkspaceVisibility
        {
            get
            {
                return workspaceVisibility;
            }
            set
            {
                workspaceVisibility = value;
                if (this.workspaceVisibility != null)
                    DisplayVisibility = VisibilityUtils.GetDisplayStringForVisibility(this.WorkspaceVisibility.Visibility);
                else
                    DisplayVisibility = null;
            }
        }

        /// <summary>
        /// Creates the displayable ownership information
        /// </summary>
        public string DisplayVisibility
        {
            get;
            private set;
        }

       

       
    }
}
