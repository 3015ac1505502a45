/*
 * Fetches the components of a repository as a search input, optionally limited to one owner and a
 * name prefix, and exposes them as an observable result list. Compute drives a progress monitor
 * through the instance GetComponents. That method picks the server query by owner type, resolves
 * contributor names in one batch, and fills the list with ComponentViewObject rows. The result
 * collection is reused across runs and is cleared only when a fetch returns a list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.search.data;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using System.Diagnostics;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class ComponentSearchData : ISearchInput
    {
        private readonly ITeamRepository repository;
        private readonly string id;
        private readonly ObservableCollection<ISearchResultObject> resultCollection;
        /// <summary>
        /// A null or empty owner id means no owner filter, so every component in the repository is
        /// fetched.
        /// </summary>
        private readonly string ownedUser;
        private readonly OwnerType ownerType;
        /// <summary>
        /// A null or empty prefix disables name filtering.
        /// </summary>
        private readonly string prefix;
        private readonly IProcessClient processClient;

        public ComponentSearchData(string id, ITeamRepository repository, string ownedUser, OwnerType ownerType, string prefix)
        {
            this.id = id;
            this.repository = repository;
            this.ownedUser = ownedUser;
            this.ownerType = ownerType;
            this.prefix = prefix;
            resultCollection = new ObservableCollection<ISearchResultObject>();
            processClient = ProcessClient.GetInstance();
        }

        public string Description
        {
            get
            {
                return id;
            }
        }

        public ObservableCollection<ISearchResultObject> SearchEntries
        {
            get
            {
                return resultCollection;
            }
        }

        /// <summary>
        /// Uses 60 units: 10 are reported up front and 50 are handed to the component fetch.
        /// </summary>
        public void Compute(IProgressMonitor topMonitor)
        {
            IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(topMonitor, FilesystemUIResources.FetchingComponents, 60);
            monitor.Worked(10);
            this.GetComponents(new SubProgressMonitor(monitor, 50));
            ProgressMonitorUtil.CheckCancel(monitor);
            monitor.Done();
        }

        /// <summary>
        /// Splits its 100 units into four quarters: a sub-monitor and an explicit Worked(25) for
        /// the fetch, then the same pair for the user lookup.
        /// </summary>
        private void GetComponents(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingComponents, 100);
            try
            {
                // When the repository is not logged in, nothing is fetched and the existing
                // results are left as they are.
                if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    List<ScmComponent> components = GetComponents(repository, ownedUser, ownerType,
                      new SubProgressMonitor(monitor, 25));
                    monitor.Worked(25);
                    if (components != null)
                    {
                        // Contributor names for all rows are resolved in one call, and the map is
                        // then used by CommonUtil.GetName for each owner.
                        IDictionary<string, string> usersMap = CommonUtil.GetUserDetails(repository, GetContributorItemIds(components),
                          new SubProgressMonitor(monitor, 25));
                        monitor.Worked(25);
                        // Cleared only after a non-null list arrives, so a null result keeps the
                        // previous run's entries.
                        resultCollection.Clear();
                        for (int i = 0; i < components.Count; i++)
                        {
                            ScmComponent currDTO = components[i];
                            if (ShouldIncludeComponent(currDTO))
                            {
                                ComponentViewObject result = new ComponentViewObject(currDTO, repository.ConnectionInfo.RepositoryURI, GetOwnerType(currDTO.Owner.ItemType))
                                {
                                    Name = currDTO.Name,
                                    Owner = CommonUtil.GetName(currDTO.Owner.ItemId, GetOwnerType(currDTO.Owner.ItemType), repository, usersMap)
                                };
                                resultCollection.Add(result);
                            }
                        }
                    }
                }
                ProgressMonitorUtil.CheckCancel(monitor);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// The owner type chooses the query. A type outside the three handled cases is traced as an
        /// error and falls back to all components.
        /// </summary>
        private static List<ScmComponent> GetComponents(ITeamRepository repository, string ownerId, OwnerType type,
          IProgressMonitor monitor)
        {
            if (String.IsNullOrEmpty(ownerId))
                return ScmClient.DefaultInstance.GetAllComponentsInRepository(repository, monitor);

            switch (type)
            {
                case OwnerType.PROJECT_AREA:
                    return ScmClient.DefaultInstance.GetComponentsOwnedByProjectArea(repository, ownerId, monitor);
                case OwnerType.TEAM_AREA:
                    return ScmClient.DefaultInstance.GetComponentsOwnedByTeamArea(repository, ownerId, monitor);
                case OwnerType.CONTRIBUTOR:
                    return ScmClient.DefaultInstance.GetComponentsOwnedByContributor(repository, ownerId, monitor);
                default:
                    RTCTrace.Msg(TraceLevel.Error, "Error in Owner Type in Component Search, falling back to default");
                    return ScmClient.DefaultInstance.GetAllComponentsInRepository(repository, monitor);
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive; any other string, such as "teamarea", maps
        /// to UNKNOWN.
        /// </summary>
        private static OwnerType GetOwnerType(string type)
        {
            if ("TeamArea".Equals(type))
                return OwnerType.TEAM_AREA;
            if ("ProjectArea".Equals(type))
                return OwnerType.PROJECT_AREA;
            if ("Contributor".Equals(type))
                return OwnerType.CONTRIBUTOR;
            return OwnerType.UNKNOWN;
        }

        /// <summary>
        /// Collects each distinct contributor owner id once. For owners C1, P1 and C1 (contributor,
        /// project area, contributor) it returns [C1].
        /// </summary>
        private static List<string> GetContributorItemIds(IEnumerable<ScmComponent> listDto)
        {
            List<string> userIds = new List<string>(1);
            if (listDto != null)
            {
                foreach (ScmComponent dto in listDto)
                {
                    if (dto.Owner.ItemType.Equals("Contributor") && !userIds.Contains(dto.Owner.ItemId))
                        userIds.Add(dto.Owner.ItemId);
                }
            }
            return userIds;
        }

        /// <summary>
        /// StartsWith is case-sensitive here, so prefix "Ui" includes "UiCore" but not "uiCore".
        /// </summary>
        private bool ShouldIncludeComponent(ScmComponent dto)
        {
            bool include = true;
            if (!String.IsNullOrEmpty(prefix))
            {
                include = dto.Name.StartsWith(prefix);
            }
            return include;
        }
    }
}
