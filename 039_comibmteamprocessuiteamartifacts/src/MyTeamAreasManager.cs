using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.foundation.ui;
using com.ibm.team.process;
using com.ibm.team.process.client;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository.client;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.ui.teamartifacts
{
    /// <summary>
    /// Keeps the "My Team Areas" node of the team artifacts view: the team areas of the given
    /// project areas that the logged-in user is a member of, sorted by name.
    /// </summary>
    public class MyTeamAreasManager
    {
        public static readonly MyTeamAreasManager Instance = new MyTeamAreasManager();

        private readonly IProcessClient processClient = ProcessFactory.GetProcessClient();

        private MyTeamAreasManager()
        {
        }

        /// <summary>
        /// Adds the user's team areas of the event's project areas below root; a team area shown
        /// already is not added again. A project area whose team areas cannot be read adds none.
        /// </summary>
        public void AddMyTeamAreas(TreeItem root, ProjectAreaOperationEventArgs e)
        {
            foreach (ProjectAreaWorkingCopy projectArea in e.GetProjectAreas())
            {
                List<TeamAreaWorkingCopy> teamAreas;
                try
                {
                    teamAreas = GetMyTeamAreas(projectArea);
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Reading my team areas of " + projectArea.DisplayName + " failed: " + ex);
                    continue;
                }
                lock (root)
                {
                    foreach (TeamAreaWorkingCopy teamArea in teamAreas)
                    {
                        if (Find(root, teamArea) == null)
                        {
                            TreeItem.InsertByName(root, new TATreeItem(teamArea.Name, TATreeItemType.TEAM_AREA_OBJECT, root, teamArea));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the team areas of the event's project areas from below root.
        /// </summary>
        public void RemoveMyTeamAreas(TreeItem root, ProjectAreaOperationEventArgs e)
        {
            lock (root)
            {
                foreach (ProjectAreaWorkingCopy projectArea in e.GetProjectAreas())
                {
                    for (int i = root.Count - 1; i >= 0; i--)
                    {
                        TeamAreaWorkingCopy teamArea = root[i].Handle as TeamAreaWorkingCopy;
                        if (teamArea != null && new ProjectAreaComparer().Equals(teamArea.Parent, projectArea))
                        {
                            root.RemoveAt(i);
                        }
                    }
                }
            }
        }

        private static TreeItem Find(TreeItem root, TeamAreaWorkingCopy teamArea)
        {
            foreach (TreeItem item in root)
            {
                TeamAreaWorkingCopy shown = item.Handle as TeamAreaWorkingCopy;
                if (shown != null && shown.ItemId == teamArea.ItemId && new ProjectAreaComparer().Equals(shown.Parent, teamArea.Parent))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The team areas, at any depth of the project area's hierarchy, whose members include the
        /// user logged in to its repository.
        /// </summary>
        private List<TeamAreaWorkingCopy> GetMyTeamAreas(ProjectAreaWorkingCopy projectArea)
        {
            string me = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(projectArea.Parent).ItemId;
            List<TeamAreaWorkingCopy> mine = new List<TeamAreaWorkingCopy>();
            Stack<TeamAreaWorkingCopy> open = new Stack<TeamAreaWorkingCopy>(processClient.GetTeamAreaHierarchyForProjectArea(projectArea, null));
            while (open.Count > 0)
            {
                TeamAreaWorkingCopy teamArea = open.Pop();
                TeamAreaDTO dto = processClient.GetTeamAreaByUUID(projectArea.Parent, teamArea.ItemId, null);
                if (dto.Members != null && Array.Exists(dto.Members, member => member.ItemId == me))
                {
                    mine.Add(teamArea);
                }
                teamArea.Children.ForEach(open.Push);
            }
            return mine;
        }
    }
}
