using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.client
{
    /// <summary>
    /// The project and team areas of the repositories, and the project areas the user is
    /// connected to, which are kept across runs.
    /// </summary>
    public interface IProcessClient
    {
        /// <summary>
        /// The connected project areas of every known repository.
        /// </summary>
        List<ProjectAreaWorkingCopy> GetConnectedProjectAreas();

        List<ProjectAreaWorkingCopy> GetConnectedProjectAreas(ITeamRepository repository);

        /// <summary>
        /// The connected project areas of the repositories that are logged in.
        /// </summary>
        List<ProjectAreaWorkingCopy> GetLoggedInProjectAreas(bool excludeArchived);

        bool IsProjectAreaConnected(ProjectAreaWorkingCopy projectArea);

        void ConnectProjectAreas(List<ProjectAreaWorkingCopy> projectAreas);

        void DisconnectProjectAreas(List<ProjectAreaWorkingCopy> projectAreas);

        /// <summary>
        /// Every project area of the repository the user can see.
        /// </summary>
        List<ProjectAreaWorkingCopy> GetAllProjectAreas(ITeamRepository repository, IProgressMonitor monitor);

        List<ProjectAreaWorkingCopy> GetAllProjectAreas(ITeamRepository repository, bool hideArchived, IProgressMonitor monitor);

        ProjectAreaWorkingCopy GetProjectAreaByUUID(ITeamRepository repository, string projectAreaId, IProgressMonitor monitor);

        TeamAreaDTO GetTeamAreaByUUID(ITeamRepository repository, string teamAreaId, IProgressMonitor monitor);

        ProjectAreaWorkingCopy GetProjectAreaForTeamArea(ITeamRepository repository, string teamAreaId, IProgressMonitor monitor);

        /// <summary>
        /// The top-level team areas of the project area, each with the team areas below it.
        /// </summary>
        List<TeamAreaWorkingCopy> GetTeamAreaHierarchyForProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor);

        /// <summary>
        /// The team areas directly below the team area, each with the team areas below it.
        /// </summary>
        List<TeamAreaWorkingCopy> GetTeamAreaHierarchyForTeamArea(TeamAreaWorkingCopy teamArea, IProgressMonitor monitor);
    }
}
