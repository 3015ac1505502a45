/*
 * Fetches the connected project areas from the process client, across all repositories or for one,
 * and passes them through Filter, which drops null or parentless entries and, unless asked
 * otherwise, those whose repository is not logged in.
 */
using System.Collections.Generic;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;

namespace com.ibm.team.workitem.ui.projectareaselection
{
    /// <summary>
    /// The project areas the user has connected to, for the pickers of the work item views: of
    /// every repository or of one, with or without those whose repository is logged out.
    /// </summary>
    public static class ProjectAreaPicker
    {
        public static List<ProjectAreaWorkingCopy> GetAllConnectedProjectAreas(bool includeLoggedOut)
        {
            return Filter(ProcessClient.DefaultInstance.GetConnectedProjectAreas(), includeLoggedOut);
        }

        public static List<ProjectAreaWorkingCopy> GetAllConnectedProjectAreas(ITeamRepository repository, bool includeLoggedOut)
        {
            // A null repository falls back to the areas of every repository.
            if (repository == null)
            {
                return GetAllConnectedProjectAreas(includeLoggedOut);
            }
            return Filter(ProcessClient.DefaultInstance.GetConnectedProjectAreas(repository), includeLoggedOut);
        }

        private static List<ProjectAreaWorkingCopy> Filter(List<ProjectAreaWorkingCopy> projectAreas, bool includeLoggedOut)
        {
            List<ProjectAreaWorkingCopy> result = new List<ProjectAreaWorkingCopy>();
            // A null list from the client gives an empty result; the result is always a new list.
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas ?? new List<ProjectAreaWorkingCopy>())
            {
                // Without a parent the repository state cannot be read, so such entries are
                // skipped in both modes.
                if (projectArea == null || projectArea.Parent == null)
                {
                    continue;
                }
                // With includeLoggedOut false, any state other than STATE_LOGGED_IN excludes the
                // area.
                if (includeLoggedOut || projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    result.Add(projectArea);
                }
            }
            return result;
        }
    }
}
