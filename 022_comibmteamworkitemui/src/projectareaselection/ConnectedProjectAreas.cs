using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;

namespace com.ibm.team.workitem.ui.projectareaselection
{
    /// <summary>
    /// Provides services for the project areas of all connected repositories
    /// </summary>
    public class ConnectedProjectAreas
    {
        /// <summary>
        /// Created eagerly by the type initializer, so every caller shares one default selection
        /// and one event list.
        /// </summary>
        private static readonly ConnectedProjectAreas instance = new ConnectedProjectAreas();

        /// <summary>
        /// Private so that DefaultInstance stays the only way to reach the shared selection.
        /// </summary>
        private ConnectedProjectAreas() { }

        /// <summary>Accesses the default singleton instance</summary>
        public static ConnectedProjectAreas DefaultInstance
        {
            get { return ConnectedProjectAreas.instance; }
        }

        /// <summary>
        /// Deligate type used by the <see cref="DefaultProjectAreaChanged"/> event.
        /// </summary>
        /// <param name="before">The default project area before the change.</param>
        /// <param name="after">The default project area after the change.</param>
        public delegate void DefaultProjectAreaChangedEventHandler(ProjectAreaWorkingCopy before, ProjectAreaWorkingCopy after);

        /// <summary>
        /// Fired when the default project area changes
        /// </summary>
        public event DefaultProjectAreaChangedEventHandler DefaultProjectAreaChanged;

        /// <summary>
    	/// Returns the currently default project area or null if one has not been set.
    	/// </summary>
    	/// <returns>The current default project area or null.</returns>
        public ProjectAreaWorkingCopy GetDefaultProjectArea()
        {
            // Logged-out repositories are excluded by default, so a default whose repository is
            // logged out reads as null here.
            return GetDefaultProjectArea(false);
        }

        /// <summary>
    	/// Returns the currently default project area or null if one has not been set.
    	/// </summary>
    	/// <returns>The current default project area or null.</returns>
        public ProjectAreaWorkingCopy GetDefaultProjectArea(bool includeLoggedOut)
        {
            // The stored default is rechecked on every read, so it can become null without
            // SetDefaultProjectArea ever being called.
            return Validate(this.defaultProjectArea, includeLoggedOut);
        }

        /// <summary>
        /// Returns the currently defalut project area or the first active connected project area
        /// if the default has not been set or is no longer active. This method assumes the user
        /// will accept any project area so the repository restriction does not apply.
        /// </summary>
        public ProjectAreaWorkingCopy GetDefaultProjectAreaFallBack()
        {
            return GetDefaultProjectAreaFallBack(false);
        }

        /// <summary>
        /// Returns the currently default project area or the first active connected project area
        /// if the default has not been set or is no longer active. This method assumes the user
        /// will accept any project area so the repository restriction does not apply.
        /// </summary>
        public ProjectAreaWorkingCopy GetDefaultProjectAreaFallBack(bool includeLoggedOut)
        {
            // Any repository is accepted, so if the default is invalid the first valid area across
            // all connected repositories is returned.
            ProjectAreaWorkingCopy projectArea = Validate(this.defaultProjectArea, includeLoggedOut);
            if (projectArea == null) projectArea = GetFallBackProjectArea(null, includeLoggedOut);
            return projectArea;
        }
        
        /// <summary>
        /// Returns the currently default project area or the first active connected project area
        /// if the default has not been set or is no longer active. If the default project area
        /// belongs to a repository not allowed by the restricting repository null is returned.
        /// If the restricting repository is null the default project area is still returned unless
        /// its connection has been severed.
        /// </summary>
        /// <param name="restrictingRepository">The repository to restrict the search too.</param>
        /// <returns>An active project area or null.</returns>
        public ProjectAreaWorkingCopy GetDefaultProjectAreaFallBack(ITeamRepository restrictingRepository)
        {
            // Logged-out repositories are excluded unless the overload taking includeLoggedOut is
            // used.
            return GetDefaultProjectAreaFallBack(restrictingRepository, false);
        }

        /// <summary>
        /// Returns the currently default project area or the first active connected project area
        /// if the default has not been set or is no longer active. If the default project area
        /// belongs to a repository not allowed by the restricting repository null is returned.
        /// If the restricting repository is null the default project area is still returned unless
        /// its connection has been severed.
        /// </summary>
        /// <param name="restrictingRepository">The repository to restrict the search too.</param>
        /// <returns>An active project area or null.</returns>
        public ProjectAreaWorkingCopy GetDefaultProjectAreaFallBack(ITeamRepository restrictingRepository, bool includeLoggedOut)
        {
            // With && binding tighter than ||, this reads as "the default belongs to the
            // restricting repository, or there is no restriction". A default from a different
            // repository is skipped and never returned.
            if (restrictingRepository != null && defaultProjectArea != null && restrictingRepository.Equals(defaultProjectArea.Parent) || restrictingRepository == null)
            {
                // If the default fails validation, the search falls back to the first valid area,
                // limited to the restricting repository when one is given.
                return Validate(this.defaultProjectArea, includeLoggedOut) ?? GetFallBackProjectArea(restrictingRepository, includeLoggedOut);
            }
            // Reached only when a restriction is given and the default is null or belongs to
            // another repository.
            return GetFallBackProjectArea(restrictingRepository, includeLoggedOut);
        }

        /// <summary>
        /// Sets the default project area to be returned by <see cref="GetDefaultProjectArea"/>.
        /// Any project area is accepted so the repository is highly likely to change.
        /// Value may be null.
        /// </summary>
        /// <param name="projectArea">The project area to become the default project area. May be null.</param>
        public void SetDefaultProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            // The old value is captured before the assignment so listeners receive both values.
            // The event fires even when the new value equals the old one.
            ProjectAreaWorkingCopy before = this.defaultProjectArea;
            this.defaultProjectArea = projectArea;
            RaiseDefaultProjectAreaChangedEvent(before, defaultProjectArea);
        }

        /// <summary>
        /// Returns the current default project area or null
        /// </summary>
        /// <returns>The default project area or null</returns>
        private static ProjectAreaWorkingCopy Validate(ProjectAreaWorkingCopy projectArea, bool includeLoggedOut)
        {
            // An area that is no longer among the connected project areas counts as unusable,
            // whatever state its repository object reports.
            if (projectArea == null || !IsConnectedProjectArea(projectArea)) return null;

            ITeamRepository repo = projectArea.Parent;
            // A repository with any error state is rejected even when logged-out repositories are
            // allowed. Being logged out is tolerated only when includeLoggedOut is true.
            if ((!includeLoggedOut && repo.State != TeamRepositoryState.STATE_LOGGED_IN) || repo.ErrorState != TeamRepositoryErrorState.ERROR_STATE_NONE) return null;

            return projectArea;
        }

        /// <summary>
        /// Determines wether the project area belongs to a connected repository.
        /// </summary>
        /// <param name="projectArea">The project area to check.</param>
        /// <returns>True if the project area belongs to a connected repo false otherwise.</returns>
        private static bool IsConnectedProjectArea(ProjectAreaWorkingCopy projectArea)
        {
            bool result = false;
            // Logged-out areas are always included in this list, so the login state is judged only
            // in Validate, not here.
            List<ProjectAreaWorkingCopy> connectedProjectAreas = ProjectAreaPicker.GetAllConnectedProjectAreas(true);
            ProjectAreaComparer comparer = new ProjectAreaComparer();
            foreach (ProjectAreaWorkingCopy candidate in connectedProjectAreas)
            {
                // ProjectAreaComparer is used instead of reference equality, so a different
                // working copy of the same area still matches.
                if(comparer.Equals(candidate, projectArea))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first available active connected project area or null if one cannot be found.
        /// </summary>
        /// <param name="restrictingRepository">The repository to restrict the search to. May be null for all repos.</param>
        /// <returns>An active project area or null.</returns>
        private static ProjectAreaWorkingCopy GetFallBackProjectArea(ITeamRepository restrictingRepository, bool includeLoggedOut)
        {
            List<ProjectAreaWorkingCopy> fallBackProjectAreas = ProjectAreaPicker.GetAllConnectedProjectAreas(restrictingRepository, includeLoggedOut);
            // The list order decides which area becomes the fallback. The first candidate that
            // passes validation wins, and null is returned if none passes.
            foreach (ProjectAreaWorkingCopy candidate in fallBackProjectAreas)
            {
                ProjectAreaWorkingCopy fallBack = Validate(candidate, includeLoggedOut);
                if (fallBack != null) return fallBack;
            }
            return null;
        }

        private void RaiseDefaultProjectAreaChangedEvent(ProjectAreaWorkingCopy before, ProjectAreaWorkingCopy after)
        {
            // Copy to a temporary variable to be thread-safe.
            DefaultProjectAreaChangedEventHandler evt = this.DefaultProjectAreaChanged;
            if (evt != null)
            {
                evt(before, after);
            }
        }

        private ProjectAreaWorkingCopy defaultProjectArea;
    }
}
