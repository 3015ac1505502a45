/*
 * Builds the project-area and team-area tree shown in the user and team-area picker. Refresh fills
 * the root list with one node per connected project area of each logged-in repository, and each
 * node gets an unresolved-children placeholder. PopulateChildrenTeamAreas later expands one
 * project-area or team-area node into its child team areas followed by its members. Team-area
 * lookups go through the process client, and TeamRepositoryException from them is traced and
 * turned into an empty list. Each step reports progress through sub-monitors wrapped around the
 * given monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using System.Diagnostics;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.process.ui.usercontrols.userteamareapicker
{
    /// <summary>
    /// Class that encapsulates logic to fetch project\team area data
    /// </summary>
    public class UserTeamAreaDataProvider
    {
        /// <summary>
        /// Root nodes; the same TreeItems object is cleared and refilled on each Refresh, so a
        /// caller holding it sees the new contents.
        /// </summary>
        private TreeItems items;
        /// <summary>
        /// Null after the parameterless constructor until SetRepositories is called; until then
        /// GetItems returns items without refreshing.
        /// </summary>
        private List<ITeamRepository> myRepositories;

        private IProcessClient processClient = ProcessFactory.GetProcessClient();

        private IDictionary<ProjectAreaWorkingCopy, List<TeamAreaWorkingCopy>> teamAreaMap = new Dictionary<ProjectAreaWorkingCopy, List<TeamAreaWorkingCopy>>();


        /// <summary>
        /// Refreshes synchronously from myRepositories on every call, with a null monitor, before
        /// returning the root list.
        /// </summary>
        public TreeItems GetItems()
        {
            if (myRepositories != null)
                Refresh(myRepositories, null);
            return items;
        }

        public UserTeamAreaDataProvider(List<ITeamRepository> repos)
            : this()
        {
            myRepositories = repos;
        }

        public UserTeamAreaDataProvider()
        {
            // Create a new TreeItems Object
            items = new TreeItems();
            items.Clear();
        }

        public void SetRepositories(List<ITeamRepository> repos, IProgressMonitor monitor)
        {
            myRepositories = repos;
            Refresh(repos, monitor);
        }

        internal void Refresh(List<ITeamRepository> repositories, IProgressMonitor monitor)
        {
            try
            {
                // Progress totals 120 units: 10 here, 100 split across the repositories, and 10 in
                // the finally block.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 120);
                items.Clear();
                monitor.Worked(10);

                // Refresh Project Areas
                foreach (ITeamRepository repo in repositories)
                {
                    // Each repository gets an equal share; with 3 repositories that is 100 / 3 =
                    // 33 units, so integer division drops 1 unit. An empty repository list never
                    // reaches this division.
                    IProgressMonitor subMonitor = new SubProgressMonitor(monitor, 100 / repositories.Count);

                    if (repo.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        // Half of each repository's share is given to fetching its project areas.
                        IProgressMonitor subMonitor2 = new SubProgressMonitor(subMonitor, 50);
                        List<ProjectAreaWorkingCopy> projareas = GetProjectAreas(repo, subMonitor2);
                        int increment = -1;
                        if (projareas.Count != 0)
                        {
                            increment = 50 / projareas.Count;
                            if (increment == 0)
                                increment = 1;
                        }

                        foreach (ProjectAreaWorkingCopy projarea in projareas)
                        {
                            UserTeamAreaTreeItem projectAreaObject = new UserTeamAreaTreeItem(projarea.DTO.Name, UserTeamAreaTreeItemType.PROJECTAREA, null, projarea);
                            // The placeholder stands in for children that are not fetched here;
                            // PopulateChildrenTeamAreas builds the real children for a given node.
                            projectAreaObject.Add(new UnresolvedChildrenPlaceholderItem(projectAreaObject));
                            items.Add(projectAreaObject);
                        }
                    }
                }
                // End of project area Refresh
            }
            finally
            {
                // Runs even when a fetch throws, so the monitor is always finished.
                monitor.Worked(10);
                monitor.Done();
            }
        }

        ///<summary>
        ///This method gets a list of the project areas owned by the given repository
        ///</summary>
        private List<ProjectAreaWorkingCopy> GetProjectAreas(ITeamRepository selectedRepository, IProgressMonitor monitor)
        {
            // A repository that is not logged in yields an empty list and no call to the process
            // client.
            if (selectedRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
            { 
                return processClient.GetConnectedProjectAreas(selectedRepository);
            }
            return new List<ProjectAreaWorkingCopy>();
        }

        /// <summary>
        /// Expands one node. A ProjectAreaWorkingCopy handle takes its team areas from the
        /// hierarchy and its members from the DTO it already holds. Any other handle is treated as
        /// a TeamAreaWorkingCopy and needs a second server call for its members.
        /// </summary>
        internal List<TreeItem> PopulateChildrenTeamAreas(UserTeamAreaTreeItem projectOrTeamAreaItem, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 100);
                monitor.Worked(10);
                List<TreeItem> children = new List<TreeItem>();
                List<TeamAreaWorkingCopy> teamareas = new List<TeamAreaWorkingCopy>();
                ContributorDTO[] members;
                // Progress is 10 + 80 + 10 for a project area and 10 + 40 + 40 + 10 for a team
                // area, both totalling 100.
                if (projectOrTeamAreaItem.Handle is ProjectAreaWorkingCopy)
                {
                    teamareas = GetChildrenItemsForProjectArea(projectOrTeamAreaItem.Handle as ProjectAreaWorkingCopy,
                        new SubProgressMonitor(monitor, 80));
                    members = (projectOrTeamAreaItem.Handle as ProjectAreaWorkingCopy).DTO.Members;
                }
                else
                {
                    teamareas = GetChildrenItemsForTeamArea(projectOrTeamAreaItem.Handle as TeamAreaWorkingCopy,
                        new SubProgressMonitor(monitor, 40));
                    members = GetContributorsForTeamArea(projectOrTeamAreaItem.Handle as TeamAreaWorkingCopy,
                        new SubProgressMonitor(monitor, 40));
                }
                foreach (TeamAreaWorkingCopy teamarea in teamareas)
                {
                    UserTeamAreaTreeItem teamAreaObject = new UserTeamAreaTreeItem(teamarea.Name,
                        UserTeamAreaTreeItemType.TEAMAREA, projectOrTeamAreaItem, teamarea);
                    // Child team areas get their own placeholder, so they can be expanded through
                    // this same method.
                    teamAreaObject.Add(new UnresolvedChildrenPlaceholderItem(teamAreaObject));
                    TreeItem.InsertByName(children, teamAreaObject);
                }
                // A null or empty member array adds no user nodes.
                if (members != null && members.Length > 0)
                {
                    foreach (ContributorDTO member in members)
                    {
                        UserTeamAreaTreeItem userObject = new UserTeamAreaTreeItem(member.Name,
                            UserTeamAreaTreeItemType.USER, projectOrTeamAreaItem, member);
                        // Members are inserted with teamareas.Count as the extra argument, which
                        // is the number of team-area children already in the list.
                        TreeItem.InsertByName(children, userObject, teamareas.Count);
                    }
                }
                return children;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        private ContributorDTO[] GetContributorsForTeamArea(TeamAreaWorkingCopy teamAreaWorkingCopy, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 100);
                monitor.Worked(10);
                // Fetches the team area's DTO by item id only to read its members; 80 of the 100
                // units go to this call.
                TeamAreaDTO teamArea = ProcessClient.DefaultInstance.GetTeamAreaByUUID(teamAreaWorkingCopy.Repository,
                    teamAreaWorkingCopy.ItemId, new SubProgressMonitor(monitor, 80));
                return teamArea.Members;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// TeamRepositoryException is traced as a warning and yields an empty list, so a failed
        /// fetch leaves the node without team-area children; other exceptions propagate.
        /// </summary>
        private List<TeamAreaWorkingCopy> GetChildrenItemsForTeamArea(TeamAreaWorkingCopy teamArea,
            IProgressMonitor monitor)
        {
            try
            {
                return processClient.GetTeamAreaHierarchyForTeamArea(teamArea, monitor);
            }
            catch (TeamRepositoryException e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
            }
            return new List<TeamAreaWorkingCopy>();
        }

        /// <summary>
        /// Same failure handling as the team-area variant: TeamRepositoryException becomes an empty
        /// list after a warning trace.
        /// </summary>
        internal List<TeamAreaWorkingCopy> GetChildrenItemsForProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            try
            {
                 return processClient.GetTeamAreaHierarchyForProjectArea(projectArea, monitor);
            }
            catch (TeamRepositoryException e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
            }
            return new List<TeamAreaWorkingCopy>();
        }
    }
}
