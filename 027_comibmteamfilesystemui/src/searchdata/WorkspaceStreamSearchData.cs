/*
 * Search input that lists workspaces, streams or both from a repository and fills an observable
 * collection of view objects. Compute reports progress and calls GetWorkspacesAndStreams, which
 * queries the SCM REST service only when the repository is logged in. That method looks up owner
 * names for all contributor owners in one batch, then rebuilds the result collection. When an
 * owner id was given, only items owned by that id are kept. Description returns the id given to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.search.data;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.service.rest;
using com.ibm.team.repository;

namespace com.ibm.team.filesystem.ui.searchdata
{
    public class WorkspaceStreamSearchData : ISearchInput
    {
        readonly ITeamRepository repository;
        readonly String id;
        readonly ObservableCollection<ISearchResultObject> resultCollection;

        readonly String ownedUser;
        readonly String ownedUserName;
        readonly String namePattern;
        readonly Boolean searchWorksapce;
        readonly Boolean searchStream;
        /// <summary>
        /// Sent to the server as the query's count limit.
        /// </summary>
        readonly int maxResults;

        public WorkspaceStreamSearchData(String id, ITeamRepository repository, String ownedUser, String ownedUserName, String namePattern, Boolean searchWorksapce, Boolean searchStream, int maxResults)
        {
            this.id = id;
            this.repository = repository;
            this.ownedUser = ownedUser;
            this.ownedUserName = ownedUserName;
            this.namePattern = namePattern;
            this.searchWorksapce = searchWorksapce;
            this.searchStream = searchStream;
            // The collection is created once and only cleared and refilled later, so bindings to
            // SearchEntries keep the same instance.
            this.resultCollection = new ObservableCollection<ISearchResultObject>();
            this.maxResults = maxResults;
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
                return this.resultCollection;
            }
        }

        public void Compute(IProgressMonitor topMonitor)
        {
            // Ten of the 60 units are marked done at once, and the other 50 go to the fetch.
            IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(topMonitor, FilesystemUIResources.FetchingRepositoryWorkspaces, 60);
            monitor.Worked(10);
            GetWorkspacesAndStreams(new SubProgressMonitor(monitor, 50));
            ProgressMonitorUtil.CheckCancel(monitor);
            monitor.Done();
        }
        
        private void GetWorkspacesAndStreams(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingRepositoryWorkspaces, 50);
            try
            {
                // The service proxy is obtained before the login check, even though it is used
                // only inside it.
                ServiceInterfaceManager serviceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(this.repository);
                IScmRestService scmService = serviceManager.GetModeledRestServiceInterface<IScmRestService>();

                // When not logged in, nothing is queried and the collection keeps its earlier
                // contents.
                if (repository.State == TeamRepositoryState.STATE_LOGGED_IN)
                {
                    var parms = new com.ibm.team.scm.service.rest.ParmsGetWorkspacesByName
                    {
                        matchStreams = searchStream,
                        matchWorkspaces = searchWorksapce,
                        nameFilter = namePattern,
                        count = maxResults,
                    };
                    // With no name pattern, a known owner turns the query into an owner match. For
                    // example, owner id "a1" with display name X sends nameFilter X and
                    // matchOwners true. With no owner id, or a name equal to the Unknown resource,
                    // the filter becomes "%".
                    if (String.IsNullOrEmpty(parms.nameFilter))
                    {
                        if (!String.IsNullOrEmpty(ownedUser) && !FilesystemUIResources.Unknown.Equals(ownedUserName))
                        {
                            parms.nameFilter = ownedUserName;
                            parms.matchOwners = true;
                        }
                        else
                        {
                            parms.nameFilter = "%";
                        }
                    }
                    WorkspaceListDTO listDto = scmService.getWorkspacesByName(parms, new SubProgressMonitor(monitor, 25));
                    monitor.Worked(25);
                    if (listDto != null && listDto.Items != null)
                    {
                        // Owner names are fetched in one call for all contributor owners, and not
                        // once per item.
                        IDictionary<String, String> userNameMap = CommonUtil.GetUserDetails(repository, GetContributorItemIds(listDto), new SubProgressMonitor(monitor, 25));
                        monitor.Worked(25);
                        // The collection is cleared only after a list arrives, so a null response
                        // leaves earlier results in place.
                        resultCollection.Clear();
                        for (int i = 0; i < listDto.Items.Length; i++)
                        {
                            WorkspaceListItemDTO itemDto = listDto.Items[i];
                            // Results are still filtered by owner id, even when the query matched
                            // on name.
                            if (ShouldInclude(itemDto))
                            {
                                // Owner type and display name come from the owner handle, with
                                // names taken from the batch map.
                                WorksapceStreamViewObject item = new WorksapceStreamViewObject(
                                    itemDto,
                                    repository.ConnectionInfo.RepositoryURI,
                                    itemDto.Workspace.Stream, GetOwnerType(itemDto.Workspace.Owner))
                                {
                                    Name = itemDto.Workspace.Name,
                                    Owner = CommonUtil.GetName(itemDto.Workspace.Owner.ItemId,
                                        GetOwnerType(itemDto.Workspace.Owner), repository, userNameMap)
                                };
                                resultCollection.Add(item);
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

        private static List<String> GetContributorItemIds(WorkspaceListDTO listDto)
        {
            // Each contributor id appears once; owners of other types, such as team or project
            // areas, are skipped.
            List<String> contributers = new List<String>(1);
            // The caller invokes this only after checking that Items is non-null.
            if (listDto != null)
            {
                foreach (WorkspaceListItemDTO dto in listDto.Items)
                {
                    if (dto.Workspace.Owner.TypeName.Equals("com.ibm.team.repository.Contributor") &&
                        !contributers.Contains(dto.Workspace.Owner.ItemId))
                    {
                        contributers.Add(dto.Workspace.Owner.ItemId);
                    }
                }
            }
            return contributers;
        }

        private bool ShouldInclude(WorkspaceListItemDTO dto)
        {
            if (dto == null)
            {
                return false;
            }
            // Without an owner id, every non-null item is kept.
            if (String.IsNullOrEmpty(ownedUser))
            {
                return true;
            }
            // The match is exact, case-sensitive string equality on the owner's item id.
            return ownedUser.Equals(dto.Workspace.Owner.ItemId);
        }

        /// <summary>
        /// Maps the handle's type name to an OwnerType, and any unrecognised type name gives
        /// UNKNOWN.
        /// </summary>
        private static OwnerType GetOwnerType(IItemHandle dto)
        {
            if (dto.TypeName.Equals("com.ibm.team.process.TeamArea"))
            {
                return OwnerType.TEAM_AREA;
            }
            else if (dto.TypeName.Equals("com.ibm.team.process.ProjectArea"))
            {
                return OwnerType.PROJECT_AREA;
            }
            else if (dto.TypeName.Equals("com.ibm.team.repository.Contributor"))
            {
                return OwnerType.CONTRIBUTOR;
            }
            else
            {
                return OwnerType.UNKNOWN;
            }
        }
    }
}
