/*
 * Builds the item tree for a process area picker: project areas at the top level and team areas,
 * optionally with users, loaded lazily beneath them. SetRepositories stores the repositories and
 * fills items. GetItems rebuilds items each time it is called once repositories are stored.
 * Project and team area nodes get a placeholder child so they can be expanded before their
 * children are known; PopulateChildrenTeamAreas then produces the real children for one node,
 * returning team areas first and then users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.ui.resources;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.process.ui.usercontrols.processareapicker
{
    public partial class ProcessAreaDataProvider
    {
        private IProcessClient processClient = ProcessFactory.GetProcessClient();


        /// <summary>
        /// Top-level tree contents; Refresh clears and refills this same instance, so any holder of
        /// the reference sees the new nodes.
        /// </summary>
        internal TreeItems items;
        /// <summary>
        /// Null until SetRepositories is called; while null, GetItems returns items without
        /// refreshing them.
        /// </summary>
        private List<ITeamRepository> myRepositories = null;
        public Boolean ShowTeamAreas { get; set; }
        public Boolean ShowUsers { get; set; }

        public TreeItems GetItems()
        {
            if (myRepositories != null)
            {
                // Every call refetches project areas from the server with no progress reporting
                // (null monitor), so callers should not call this in a tight loop.
                Refresh(myRepositories, null);
            }
            return items;
        }

        public ProcessAreaDataProvider()
        {
            items = new TreeItems();
            items.Clear();
        }

        public void SetRepositories(List<ITeamRepository> repos, IProgressMonitor monitor)
        {
            myRepositories = repos;
            Refresh(myRepositories, monitor);
        }

        internal void Refresh(List<ITeamRepository> repositories, IProgressMonitor monitor)
        {
            try
            {
                // Work budget of 120: 10 after clearing, 100 shared among repositories, 10 in
                // finally. With 4 repositories each gets a sub-monitor of 100 / 4 = 25.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 120);

                items.Clear();
                monitor.Worked(10);

                foreach (ITeamRepository t in repositories)
                {
                    SubProgressMonitor cc = new SubProgressMonitor(monitor, 100 / repositories.Count);
                    // Repositories that are not logged in contribute no nodes; their share of the
                    // progress is simply not reported.
                    if (t.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        SubProgressMonitor pr = new SubProgressMonitor(cc, 50);
                        List<ProjectAreaWorkingCopy> prjAreas = GetProjectAreas(t, pr);
                        int remainingWork = -1;

                        if (prjAreas.Count != 0)
                        {
                            // Integer split of 50 units over the project areas, floored to at
                            // least 1: 3 areas give 16 each, 60 areas give 0, which becomes 1.
                            remainingWork = 50 / (prjAreas.Count);

                            if (remainingWork == 0)
                            {
                                remainingWork = 1;
                            }
                        }

                        foreach (ProjectAreaWorkingCopy pr1 in prjAreas)
                        {
                            ProcessAreaTreeItem pat = new ProcessAreaTreeItem(pr1.DTO.Name, ProcessAreaTreeItemType.PROJECTAREA, pr1);
                            if (ShowTeamAreas)
                            {
                                // The placeholder makes the node expandable; it is only added when
                                // team areas are shown, so without ShowTeamAreas project areas
                                // appear as leaves.
                                pat.Add(new UnresolvedChildrenPlaceholderItem(pat));
                            }
                            // Inserting by name keeps the top level sorted alphabetically across
                            // all repositories rather than grouped per repository.
                            TreeItem.InsertByName(items, pat);
                        }
                    }
                }

            }
            finally
            {
                // In finally so the monitor is completed even when a fetch throws.
                monitor.Worked(10);
                monitor.Done();
            }

        }
        private List<ProjectAreaWorkingCopy> GetProjectAreas(ITeamRepository selectedRepository, IProgressMonitor monitor)
        {
            if (selectedRepository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                return processClient.GetConnectedProjectAreas(selectedRepository);
            }
            return new List<ProjectAreaWorkingCopy>();
        }

        internal List<TreeItem> PopulateChildrenTeamAreas(ProcessAreaTreeItem projectOrTeamAreaItem, IProgressMonitor monitor)
        {
            try
            {
                // Work budget of 100: 10 at start, 30 for child team areas, 20 for users (reported
                // only for team areas with ShowUsers), 10 in finally.
                monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.FETCHING_TEAM_AREAS_MESSAGE, 100);
                List<TreeItem> children = new List<TreeItem>();
                List<TeamAreaWorkingCopy> teamAreaChildren = new List<TeamAreaWorkingCopy>();
                List<ContributorWorkingCopy> teamAreaContributors = new List<ContributorWorkingCopy>();
                monitor.Worked(10);
                // Any handle that is not a ProjectAreaWorkingCopy is treated as a team area;
                // project area nodes never get user children.
                if (projectOrTeamAreaItem.Handle is ProjectAreaWorkingCopy)
                {
                    teamAreaChildren = GetChildrenItemsForProjectArea(projectOrTeamAreaItem.Handle as ProjectAreaWorkingCopy, new SubProgressMonitor(monitor, 30));
                }
                else
                {
                    teamAreaChildren = GetChildrenItemsForTeamArea(projectOrTeamAreaItem.Handle as TeamAreaWorkingCopy, new SubProgressMonitor(monitor, 30));
                    if (ShowUsers)
                    {
                        teamAreaContributors = GetUsersForTeamArea(projectOrTeamAreaItem.Handle as TeamAreaWorkingCopy, new SubProgressMonitor(monitor, 20));
                    }
                }

                foreach (TeamAreaWorkingCopy child in teamAreaChildren)
                {
                    ProcessAreaTreeItem pat = new ProcessAreaTreeItem(child.Name, ProcessAreaTreeItemType.TEAMAREA, child);
                    // Every child team area gets a placeholder, so it always looks expandable even
                    // if it turns out to have no children.
                    pat.Add(new UnresolvedChildrenPlaceholderItem(pat));
                    TreeItem.InsertByName(children, pat);
                }

                foreach (ContributorWorkingCopy user in teamAreaContributors)
                {
                    // Users come after all team areas, sorted by name among themselves.
                    TreeItem.InsertByName(children, new ProcessAreaTreeItem(user.Name, ProcessAreaTreeItemType.CONTRIBUTOR, user), teamAreaChildren.Count);
                }

                return children;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// A TeamRepositoryException is logged as a warning and yields an empty list, so the node
        /// shows no children instead of failing the expansion; other exceptions still propagate.
        /// </summary>
        private List<TeamAreaWorkingCopy> GetChildrenItemsForTeamArea(TeamAreaWorkingCopy teamArea, IProgressMonitor monitor)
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
        /// Same fallback as for team areas: repository errors become an empty child list after a
        /// warning trace.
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
