/*
 * Keeps the project areas the user has connected as entries in a user preferences file. It hands
 * out one shared working copy per connected area from a cache keyed by repository URI and item id.
 * The mediator's login and logout events clear a repository's cached copies, so later copies are
 * read from the server while it is logged in and are rebuilt from the stored item id and name
 * otherwise. Connecting and disconnecting update and save the preferences, adjust the cache and
 * tell ProcessEventMediator. The other members read project areas, team area trees and
 * contributors through the REST services.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.preferences;
using com.ibm.team.foundation.dtos;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.transport;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.process.client.internalimpl
{
    /// <summary>
    /// The fields a contributor search is made on.
    /// </summary>
    public enum ContributorSearchField
    {
        /// <summary>
        /// GetContributors sends these member names to the server through ToString, so renaming a
        /// member changes the request.
        /// </summary>
        NAME,
        USER_ID,
        EMAIL
    }

    /// <summary>
    /// The process service's contributor search, read with its elements as contributors.
    /// </summary>
    [RestServiceName("com.ibm.team.process.internal.common.service.IProcessRestService")]
    public interface IContributorSearchService : ITeamModelledRestService
    {
        ContributorResultSetDTO getContributors(ParmsGetContributors parms, IProgressMonitor monitor);
    }

    [DataContract]
    public class ContributorResultSetDTO
    {
        /// <summary>
        /// The DataMember names map the lowercase fields of the server's result onto these
        /// properties.
        /// </summary>
        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "elements")]
        public ContributorDTO[] Elements { get; set; }
    }

    public partial class ProcessClient
    {
        /// <summary>
        /// One entry per connected project area: its repository's URI, its item id and its name,
        /// so that it can be listed before the repository logs in.
        /// </summary>
        private const string DEFAULT_PREFERENCES = "processclient.prefs";
        /// <summary>
        /// The entry type under which every connected project area is stored; the next three are
        /// the names of the values each entry holds.
        /// </summary>
        private const string CONNECTED_PROJECT_AREA = "connectedprojectarea";
        private const string REPOSITORY = "repository";
        private const string UUID = "uuid";
        private const string NAME = "name";

        /// <summary>
        /// Holds the stored entries. Changes made through it are written out only by the Save calls
        /// in ConnectProjectAreas and DisconnectProjectAreas.
        /// </summary>
        private readonly UserPreferences preferences;

        /// <summary>
        /// The working copies handed out for connected project areas, by repository URI and item
        /// id; those of a repository are read again from the server at its next login.
        /// </summary>
        private readonly Dictionary<string, ProjectAreaWorkingCopy> connected = new Dictionary<string, ProjectAreaWorkingCopy>();

        /// <summary>
        /// A client that keeps the connected project areas in the given preferences file (the
        /// default one when null).
        /// </summary>
        public ProcessClient(String preferencesFileName)
        {
            // A null file name falls back to DEFAULT_PREFERENCES.
            preferences = UserPreferences.GetCurrentPreferences(preferencesFileName ?? DEFAULT_PREFERENCES);
            ITeamRepositoryEventMediator mediator = TeamPlatform.GetTeamRepositoryEventMediator();
            // These subscriptions keep the cache in step with logins, and the instance handles
            // every repository's events from then on.
            mediator.RepositoryLoggedIn += RepositoryLoggedIn;
            mediator.RepositoryLoggedOut += RepositoryLoggedOut;
        }

        private static string Key(ITeamRepository repository, string itemId)
        {
            // Lowercasing makes keys of the same repository match whatever the case of its URI.
            // The '#' ends the URI part, so Forget's prefix for ".../ccm" ("...ccm#" after
            // WithSeparator) cannot match keys of ".../ccm2".
            return RepositoryURIUtil.WithSeparator(repository.ConnectionInfo.RepositoryURI).ToLowerInvariant() + "#" + itemId;
        }

        private UserPreference[] GetEntries(ITeamRepository repository)
        {
            // Entries are matched by SameRepositoryURI on the stored URI, not by key, so an entry
            // stored under another spelling of the same URI still counts.
            return Array.FindAll(preferences.GetPreferences(CONNECTED_PROJECT_AREA),
                p => RepositoryURIUtil.SameRepositoryURI(p.Get(REPOSITORY), repository.ConnectionInfo.RepositoryURI));
        }

        /// <summary>
        /// The working copy of a connected project area: the one handed out before, else read
        /// from the server when the repository is logged in, else made from the stored name.
        /// </summary>
        private ProjectAreaWorkingCopy GetConnectedProjectArea(ITeamRepository repository, UserPreference entry)
        {
            // The first lookup is under the lock, but the read below runs outside it, so a slow
            // server call does not block other threads using the cache.
            string key = Key(repository, entry.Get(UUID));
            lock (connected)
            {
                ProjectAreaWorkingCopy projectArea;
                if (connected.TryGetValue(key, out projectArea))
                {
                    return projectArea;
                }
            }
            ProjectAreaWorkingCopy read;
            if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
                // This server read has no monitor, and its exceptions reach the caller.
                read = GetProjectAreaByUUID(repository, entry.Get(UUID), null);
            }
            else
            {
                // Offline placeholder built from the stored item id and name. It is cached like a
                // server copy until Forget drops it at the next login or logout.
                read = new ProjectAreaWorkingCopy(repository, new ProjectAreaDTO { ItemId = entry.Get(UUID), Name = entry.Get(NAME) }, ProjectAreaState.LIVE);
            }
            lock (connected)
            {
                ProjectAreaWorkingCopy projectArea;
                // A second check under the lock: if another thread cached a copy while this one
                // was reading, that copy wins and this read is dropped, so every caller shares one
                // instance per key.
                if (!connected.TryGetValue(key, out projectArea))
                {
                    projectArea = read;
                    connected[key] = projectArea;
                }
                return projectArea;
            }
        }

        public List<ProjectAreaWorkingCopy> GetConnectedProjectAreas(ITeamRepository repository)
        {
            List<ProjectAreaWorkingCopy> result = new List<ProjectAreaWorkingCopy>();
            foreach (UserPreference entry in GetEntries(repository))
            {
                // Each uncached entry may cost one server read while the repository is logged in.
                result.Add(GetConnectedProjectArea(repository, entry));
            }
            return result;
        }

        /// <summary>
        /// The connected project area of the repository with the item id, or null.
        /// </summary>
        public ProjectAreaWorkingCopy GetConnectedProjectArea(ITeamRepository repository, string projectAreaId)
        {
            // Builds the whole list first, then matches the item id exactly. It returns null when
            // no connected area has that id.
            return GetConnectedProjectAreas(repository).Find(p => p.DTO.ItemId == projectAreaId);
        }

        public List<ProjectAreaWorkingCopy> GetConnectedProjectAreas()
        {
            List<ProjectAreaWorkingCopy> result = new List<ProjectAreaWorkingCopy>();
            // Covers every known repository, logged in or not; offline ones yield placeholders.
            foreach (ITeamRepository repository in TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories())
            {
                result.AddRange(GetConnectedProjectAreas(repository));
            }
            return result;
        }

        /// <summary>
        /// Archived project areas are left out when excludeArchived is set.
        /// </summary>
        public List<ProjectAreaWorkingCopy> GetLoggedInProjectAreas(bool excludeArchived)
        {
            List<ProjectAreaWorkingCopy> result = new List<ProjectAreaWorkingCopy>();
            // Only repositories from GetConnectedTeamRepositories are asked.
            foreach (ITeamRepository repository in TeamPlatform.GetTeamRepositoryClient().GetConnectedTeamRepositories())
            {
                // With excludeArchived false, the predicate keeps every area.
                result.AddRange(GetConnectedProjectAreas(repository).FindAll(p => !excludeArchived || !p.DTO.Archived));
            }
            return result;
        }

        public bool IsProjectAreaConnected(ProjectAreaWorkingCopy projectArea)
        {
            // Looks at the stored entries, not the cache, and compares item ids exactly.
            return Array.Exists(GetEntries(projectArea.Parent), p => p.Get(UUID) == projectArea.DTO.ItemId);
        }

        /// <summary>
        /// Stores the project areas that are not connected yet and tells the listeners of them.
        /// </summary>
        public void ConnectProjectAreas(List<ProjectAreaWorkingCopy> projectAreas)
        {
            List<ProjectAreaWorkingCopy> added = new List<ProjectAreaWorkingCopy>();
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                if (IsProjectAreaConnected(projectArea))
                {
                    continue;
                }
                // The entry id is the same Key as the cache uses, so DisconnectProjectAreas can
                // remove both by that key.
                UserPreference entry = new UserPreference(CONNECTED_PROJECT_AREA, Key(projectArea.Parent, projectArea.DTO.ItemId));
                entry.Put(REPOSITORY, projectArea.Parent.ConnectionInfo.RepositoryURI);
                entry.Put(UUID, projectArea.DTO.ItemId);
                entry.Put(NAME, projectArea.DTO.Name);
                preferences.UpdatePreference(entry);
                lock (connected)
                {
                    // The caller's own working copy becomes the shared one for this key.
                    connected[entry.Id] = projectArea;
                }
                added.Add(projectArea);
            }
            // Saved once after the loop. The listeners get the added list even when every area was
            // already connected and it is empty.
            preferences.Save();
            ProcessEventMediator.DefaultInstance.OnProjectAreasConnected(added);
        }

        public void DisconnectProjectAreas(List<ProjectAreaWorkingCopy> projectAreas)
        {
            List<ProjectAreaWorkingCopy> removed = new List<ProjectAreaWorkingCopy>();
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                if (!IsProjectAreaConnected(projectArea))
                {
                    continue;
                }
                // The same key removes the stored entry and the cached copy.
                string key = Key(projectArea.Parent, projectArea.DTO.ItemId);
                preferences.RemovePreference(CONNECTED_PROJECT_AREA, key);
                lock (connected)
                {
                    connected.Remove(key);
                }
                removed.Add(projectArea);
            }
            preferences.Save();
            ProcessEventMediator.DefaultInstance.OnProjectAreaDisconnected(removed);
        }

        /// <summary>
        /// The connected project areas of a repository that has logged in are read from the
        /// server again. A failure is traced, so that the login itself goes on.
        /// </summary>
        private void RepositoryLoggedIn(object sender, RepositoryOperationEventArgs e)
        {
            try
            {
                // Forget must run first: otherwise GetConnectedProjectAreas would return the
                // offline placeholders cached before login instead of reading each area from the
                // server.
                Forget(e.repository);
                ProcessEventMediator.DefaultInstance.OnProjectAreasLoggedIn(GetConnectedProjectAreas(e.repository));
            }
            catch (Exception ex)
            {
                // Catching here keeps a failed read from stopping the login; listeners then hear
                // nothing for this login.
                RTCTrace.Msg(TraceLevel.Warning, "Reading the connected project areas of " + e.repository.ConnectionInfo.RepositoryURI + " failed: " + ex.Message);
            }
        }

        private void RepositoryLoggedOut(object sender, RepositoryOperationEventArgs e)
        {
            // Listeners receive the copies that were dropped; afterwards the areas come back as
            // placeholders built from stored names.
            ProcessEventMediator.DefaultInstance.OnProjectAreaLoggedOut(Forget(e.repository));
        }

        private List<ProjectAreaWorkingCopy> Forget(ITeamRepository repository)
        {
            List<ProjectAreaWorkingCopy> forgotten = new List<ProjectAreaWorkingCopy>();
            string prefix = Key(repository, String.Empty);
            lock (connected)
            {
                // The keys are copied first, because removing from a Dictionary while enumerating
                // its Keys throws InvalidOperationException.
                foreach (string key in new List<string>(connected.Keys))
                {
                    if (key.StartsWith(prefix))
                    {
                        forgotten.Add(connected[key]);
                        connected.Remove(key);
                    }
                }
            }
            return forgotten;
        }

        public List<ProjectAreaWorkingCopy> GetAllProjectAreas(ITeamRepository repository, IProgressMonitor monitor)
        {
            return GetAllProjectAreas(repository, false, monitor);
        }

        public List<ProjectAreaWorkingCopy> GetAllProjectAreas(ITeamRepository repository, bool hideArchived, IProgressMonitor monitor)
        {
            ParmsGetAllProjectAreas parms = new ParmsGetAllProjectAreas { hideArchivedProjects = hideArchived };
            ProjectAreaDTO[] dtos = GetProcessRestService(repository).getAllProjectAreas(parms, monitor);
            List<ProjectAreaWorkingCopy> result = new List<ProjectAreaWorkingCopy>();
            // A null answer gives an empty list.
            if (dtos != null)
            {
                foreach (ProjectAreaDTO dto in dtos)
                {
                    result.Add(new ProjectAreaWorkingCopy(repository, dto, ProjectAreaState.LIVE));
                }
            }
            return result;
        }

        public ProjectAreaWorkingCopy GetProjectAreaByUUID(ITeamRepository repository, string projectAreaId, IProgressMonitor monitor)
        {
            ProjectAreaDTO dto = GetProcessRestService(repository).getProjectAreaByUUID(new ParmsUUID { uuid = projectAreaId }, monitor);
            return new ProjectAreaWorkingCopy(repository, dto, ProjectAreaState.LIVE);
        }

        public TeamAreaDTO GetTeamAreaByUUID(ITeamRepository repository, string teamAreaId, IProgressMonitor monitor)
        {
            return GetProcessRestService(repository).getTeamAreaByUUID(new ParmsUUID { uuid = teamAreaId }, monitor);
        }

        /// <summary>
        /// The root of the team area's process hierarchy is its project area.
        /// </summary>
        public ProjectAreaWorkingCopy GetProjectAreaForTeamArea(ITeamRepository repository, string teamAreaId, IProgressMonitor monitor)
        {
            // Two work units, one for each server call below. Done in finally closes the monitor
            // even when a call throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 2);
            try
            {
                TeamAreaDTO teamArea = GetTeamAreaByUUID(repository, teamAreaId, new SubProgressMonitor(monitor, 1));
                // ProcessHierarchy of a team area carries the item id of the project area it
                // belongs to.
                return GetProjectAreaByUUID(repository, teamArea.ProcessHierarchy.ItemId, new SubProgressMonitor(monitor, 1));
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Fills the project area's team areas in place.
        /// </summary>
        public List<TeamAreaWorkingCopy> GetTeamAreaHierarchyForProjectArea(ProjectAreaWorkingCopy projectArea, IProgressMonitor monitor)
        {
            ProcessAreaDTO root = GetProcessRestService(projectArea.Parent).getProjectHierarchy(new ParmsUUID { uuid = projectArea.DTO.ItemId }, monitor);
            List<TeamAreaWorkingCopy> teamAreas = ToTeamAreas(projectArea, root);
            // Clearing before AddRange replaces the previous tree rather than appending to it. The
            // list returned holds the same objects as the project area.
            projectArea.teamAreas.Clear();
            projectArea.teamAreas.AddRange(teamAreas);
            return teamAreas;
        }

        /// <summary>
        /// Fills the team area's children in place.
        /// </summary>
        public List<TeamAreaWorkingCopy> GetTeamAreaHierarchyForTeamArea(TeamAreaWorkingCopy teamArea, IProgressMonitor monitor)
        {
            ProcessAreaDTO root = GetProcessRestService(teamArea.Repository).getHierarchyForTeamArea(new ParmsUUID { uuid = teamArea.ItemId }, monitor);
            // The returned root is this team area's node, so its children become the new children.
            // They are tied to the team area's project area.
            List<TeamAreaWorkingCopy> children = ToTeamAreas(teamArea.Parent, root);
            teamArea.Children.Clear();
            teamArea.Children.AddRange(children);
            return children;
        }

        /// <summary>
        /// Builds the tree depth-first. For example, a root with children A and B, where A has
        /// child A1, gives [A, B] with A.Children holding A1. A null node or null Children gives an
        /// empty list.
        /// </summary>
        private static List<TeamAreaWorkingCopy> ToTeamAreas(ProjectAreaWorkingCopy projectArea, ProcessAreaDTO parent)
        {
            List<TeamAreaWorkingCopy> result = new List<TeamAreaWorkingCopy>();
            if (parent != null && parent.Children != null)
            {
                foreach (ProcessAreaDTO child in parent.Children)
                {
                    TeamAreaWorkingCopy teamArea = new TeamAreaWorkingCopy(projectArea, child.ItemId, child.Name);
                    teamArea.Children.AddRange(ToTeamAreas(projectArea, child));
                    result.Add(teamArea);
                }
            }
            return result;
        }

        /// <summary>
        /// The users of the repository whose searchField matches searchText.
        /// </summary>
        public List<ContributorWorkingCopy> GetContributors(string searchText, ContributorSearchField searchField, bool hideAdminGuest,
            bool hideUnassigned, bool hideArchivedUsers, string filterOutUsers, ITeamRepository repository, IProgressMonitor monitor)
        {
            ParmsGetContributors parms = new ParmsGetContributors
            {
                searchTerm = searchText,
                searchField = searchField.ToString(),
                hideAdminGuest = hideAdminGuest,
                hideUnassigned = hideUnassigned,
                hideArchivedUsers = hideArchivedUsers,
                filterOutUsers = filterOutUsers
            };
            ContributorResultSetDTO found = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository)
                .GetModeledRestServiceInterface<IContributorSearchService>().getContributors(parms, monitor);
            List<ContributorWorkingCopy> result = new List<ContributorWorkingCopy>();
            // A null result or null Elements gives an empty list.
            if (found != null && found.Elements != null)
            {
                foreach (ContributorDTO dto in found.Elements)
                {
                    // Only the item id, name, user id and email address are copied from each DTO.
                    ContributorWorkingCopy contributor = new ContributorWorkingCopy(dto.ItemId, repository);
                    contributor.Name = dto.Name;
                    contributor.UserId = dto.UserId;
                    contributor.EmailAddress = dto.EmailAddress;
                    result.Add(contributor);
                }
            }
            return result;
        }
    }
}
