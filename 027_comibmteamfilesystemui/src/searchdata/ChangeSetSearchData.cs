/*
 * Runs a change set search for the search view and turns the hits into ChangesetViewObject
 * entries. Compute asks the SCM REST service for the ids that match the criteria, then fetches
 * change set DTOs through the filesystem daemon client. It merges in OSLC links read from the rich
 * client service and fills the observable result collection, optionally keeping only comments that
 * start with a prefix. GetChangeSets, GetIconType and GetChangeSetComment are static and use no
 * instance state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.service.rest;

namespace com.ibm.team.filesystem.ui.searchdata
{
	/// <summary>
	/// This class provide the data for the new change objects search in the searchview.
	/// </summary>
	public class ChangeSetSearchData : ISearchInput
	{
	    private String id;

	    /// <summary>
	    /// Repository URI taken once at construction; it goes to GetChangeSets and to each result
	    /// object.
	    /// </summary>
	    private readonly string rURL;

	    private ParmsChangeSetSearchCriteria searchCriteria;

	    private ObservableCollection<ISearchResultObject> resultCollection;

	    private readonly ITeamRepository repository;

	    /// <summary>
	    /// Optional comment prefix filter; null or empty keeps every change set.
	    /// </summary>
	    private string prefixName;

        public ChangeSetSearchData(string id, ParmsChangeSetSearchCriteria searchCriteria, ITeamRepository repository, String prefixName)
		{
			this.id = id;
		    rURL = repository.ConnectionInfo.RepositoryURI;
			this.searchCriteria = searchCriteria;
            this.repository = repository;
            // Created once and reused; CreateResultCollection clears and refills it whenever a
            // fetch returns change sets.
            this.resultCollection = new ObservableCollection<ISearchResultObject>();
	        this.prefixName = prefixName;
		}

		/// <summary>
		/// Returns the descriptive String for this search
		/// </summary>
		/// <returns> search description</returns>
		public String Description
		{
			get
			{
                // The id given at construction doubles as the search's description.
                return id;
			}
		}
           
        /// <summary>
		/// Returns a collection of search results for this search
		/// </summary>
		/// <returns> collection of search results</returns>
		public ObservableCollection<ISearchResultObject> SearchEntries
		{
			get
			{
                return resultCollection;
			}
		}

		/// <summary>
		/// Computes the search results for the search request being supplied in the ChangeSetSearchData's searchcriteria
        /// Search results are created as ChangesetViewObjects and stored into seachResult collection.
		/// </summary>
		/// <param name="topMonitor"> monitor for the changeset search job </param>
		public void Compute(IProgressMonitor topMonitor)
		{
	        // The 110 units split as 10 reported at once, 40 for finding ids and 60 for fetching
	        // the change sets.
	        IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(topMonitor, FilesystemUIResources.FetchingChangeSets, 110);

	        monitor.Worked(10);

	        //Get the changesets
	        List<String> changeSetIDs = FindChangeSets(new SubProgressMonitor(monitor, 40));
	        // When no ids are found, GetChangeSets returns null and the result collection keeps
	        // its earlier contents.
	        CreateResultCollection(GetChangeSets(rURL, changeSetIDs, new SubProgressMonitor(monitor, 60)));

	        ProgressMonitorUtil.CheckCancel(monitor);
	        monitor.Done();

		}

        private List<string> FindChangeSets(IProgressMonitor monitor)
        {
            // The service call gets 40 of these 50 units; Done in the finally block settles the
            // rest, even when the call throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingChangeSets, 50);

            ServiceInterfaceManager sim = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
            IScmRestService scmService = sim.GetModeledRestServiceInterface<IScmRestService>();

            List<string> changeSetIDs = new List<string>();

            try
            {
                ItemQueryPageDTO pageDto = scmService.getFindChangeSets(searchCriteria, new SubProgressMonitor(monitor, 40));

                // Only the ids in the one returned page are copied; a null page or a null id array
                // gives an empty list.
                if (pageDto != null && pageDto.ResultItemIds != null)
                {
                    for (int i = 0; i < pageDto.ResultItemIds.Length; i++)
                    {
                        changeSetIDs.Add(pageDto.ResultItemIds[i]);
                    }
                }

            }
            finally
            {
                monitor.Done();
            }

            return changeSetIDs;
        }

        public static ChangeSetSyncDTO[] GetChangeSets(string repoURL, List<string> changeSetIDs, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingChangeSets, 110);

            try
            {
                // An empty id list returns null before any client is created; Done in finally
                // still runs.
                if (changeSetIDs.Count == 0)
                {
                    return null;
                }

                IFilesystemDaemonRestService client = FSServiceInterfaceManager.DefaultInstance.GetFilesystemRestClient(new SubProgressMonitor(monitor, 50));

                ProgressMonitorUtil.CheckCancel(monitor);

                // A null daemon client also yields null rather than an exception.
                if (client == null)
                {
                    return null;
                }

                // Requests the listed change sets without their changes or folder entries.
                com.ibm.team.filesystem.client.rest.parameters.ParmsGetChangeSets parms = new com.ibm.team.filesystem.client.rest.parameters.ParmsGetChangeSets()
                {
                    repositoryUrl = repoURL,
                    changeSetItemIds = changeSetIDs.ToArray(),
                    settings = new ParmsResolveChangeSet()
                        {
                            includeChanges = false,
                            includeFoldersInChangeLists = false
                        }
                };

                ChangeSetSyncDTO[] changeSetDtos = client.getChangeSets(parms, new SubProgressMonitor(monitor, 25));

                ProgressMonitorUtil.CheckCancel(monitor);
                monitor.Worked(25);

                /*
                 * If changeSetDtos were not null, then get each change set's WI's
                 */
                if (changeSetDtos != null)
                {
                    // Links come from a second service, keyed by change set item id; the table
                    // only holds change sets that had links.
                    IDictionary<string, ScmOslcLink[]> oslcLinksTable = GetOSLCLinks(changeSetIDs.ToArray(), repoURL, new SubProgressMonitor(monitor, 25));
                    if (oslcLinksTable != null)
                    {
                        foreach (ChangeSetSyncDTO changeSetDto in changeSetDtos)
                        {
                            // Links already present on a DTO are kept; the table only fills DTOs
                            // that have none.
                            if (changeSetDto.OslcLinks != null) continue;

                            ScmOslcLink[] oslcLinks;
                            if (oslcLinksTable.TryGetValue(changeSetDto.ChangeSetItemId, out oslcLinks))
                            {
                                if (oslcLinks == null) continue;
                                // Each ScmOslcLink is copied field by field into an OslcLinkDTO,
                                // with TargetComment going into LocalDescription, which
                                // GetChangeSetComment uses as a fallback label.
                                OslcLinkDTO[] linkDtos = new OslcLinkDTO[oslcLinks.Length];
                                for (int i = 0; i < oslcLinks.Length; i++)
                                {
                                    linkDtos[i] = new OslcLinkDTO()
                                    {
                                        LinkTypeId = oslcLinks[i].LinkTypeId,
                                        TargetContentType = oslcLinks[i].TargetContentType,
                                        TargetExtraInfo = oslcLinks[i].TargetExtraInfo,
                                        TargetUri = oslcLinks[i].TargetUri,
                                        LocalDescription = oslcLinks[i].TargetComment
                                    };
                                }
                                changeSetDto.OslcLinks = linkDtos;
                            }
                        }
                    }
                }
                return changeSetDtos;
            }
            finally
            {
                monitor.Done();
            }
        }

        private static IDictionary<string, ScmOslcLink[]> GetOSLCLinks(string[] changeSetIDs, string repositoryURL, IProgressMonitor monitor)
        {
            Dictionary<string, ScmOslcLink[]> result = new Dictionary<string, ScmOslcLink[]>();

            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingChangeSets, 20);

            try
            {
                // This static method gets its repository from the URL argument through
                // TeamRepositoryClient.
                ITeamRepository repository =
                    TeamRepositoryClient.DefaultInstance.GetTeamRepository(repositoryURL);
                ServiceInterfaceManager serviceManager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
                IScmRichClientRestService scmRichClientService = serviceManager.GetModeledRestServiceInterface<IScmRichClientRestService>();

                com.ibm.team.scm.common.rest.ParmsGetChangeSets richQueryParms = new com.ibm.team.scm.common.rest.ParmsGetChangeSets()
                {
                    changeSetItemIds = changeSetIDs,
                    includeOslcLinks = true,
                    includeReasons = false,
                    excludeChanges = true
                };

                monitor.Worked(5);
                ScmChangeSetList clients = scmRichClientService.getChangeSets(richQueryParms, new SubProgressMonitor(monitor, 10));

                if (clients != null && clients.ChangeSets != null)
                {
                    foreach (ScmChangeSet changeSet in clients.ChangeSets)
                    {
                        // The first entry per item id wins, and change sets without links stay out
                        // of the table.
                        if (changeSet.OslcLinks != null && !result.ContainsKey(changeSet.ItemId))
                        {
                            result.Add(changeSet.ItemId, changeSet.OslcLinks);
                        }
                    }
                }
                monitor.Worked(10);
            }
            finally
            {
                monitor.Done();
            }
            return result;
        }

        private void CreateResultCollection(ChangeSetSyncDTO[] result)
        {
            if (result != null)
            {
                // Clearing only happens for a non-null array, so a null result keeps the earlier
                // entries.
                resultCollection.Clear();

                for (int i = 0; i < result.Length; i++)
                {
                    ChangeSetSyncDTO dto = result[i];
                    // The prefix test uses the raw ChangeSetComment, not the label built by
                    // GetChangeSetComment.
                    if (IncludeChangeSet(dto.ChangeSetComment))
                    {
                        // The displayed comment is the composed label with control characters
                        // removed.
                        ChangesetViewObject changeSetViewObject = new ChangesetViewObject(dto, rURL, dto.ChangeSetItemId, GetIconType(dto))
                        {
                            Comment = LabelUtil.RemoveControlCharacters(GetChangeSetComment(dto)),
                            Component = dto.ComponentName,
                            Creator = dto.AuthorContributorName,
                            LastChangeDate = dto.LastChangeDate
                        };
                        resultCollection.Add(changeSetViewObject);
                    }
                }
            }
        }

        public static ChangesetViewObject.IconType GetIconType(ChangeSetSyncDTO dto)
        {
            // A null DTO or a missing work item array gives NONE, an array of length 0 or 1 gives
            // ONE, and 2 or more gives MANY; an empty array therefore still yields ONE.
            if (dto != null && dto.WorkItems != null)
            {
                if (dto.WorkItems.Length <= 1)
                {
                    return ChangesetViewObject.IconType.ONE;
                }
                // work items length > 1               
                return ChangesetViewObject.IconType.MANY;
            }
            // dto == null or no work items
            return ChangesetViewObject.IconType.NONE;
        }

	    private bool IncludeChangeSet(string changeSetName)
	    {
	        if (string.IsNullOrEmpty(prefixName))
	        {
	            return true;
	        }

	        // StartsWith(string) compares case-sensitively under the current culture. So prefix
	        // "Fix" keeps "Fix build" but drops "fix build", and a null or empty comment is
	        // dropped whenever a prefix is set.
	        return !string.IsNullOrEmpty(changeSetName) && changeSetName.StartsWith(prefixName);
	    }

        /// <summary>
        /// dto must not be null. The label is the first work item's label, or else the first OSLC
        /// link's description. For example, label "Task 12" with comment "Update docs" gives "Task
        /// 12 - Update docs", the label alone gives "Task 12", and neither gives the NoComment
        /// resource.
        /// </summary>
        public static string GetChangeSetComment(ChangeSetSyncDTO dto)
        {
            string workitemName = null;
            string comment = dto.ChangeSetComment;

            if (dto.WorkItems != null && dto.WorkItems.Length > 0) 
            {
                workitemName = dto.WorkItems[0].Label;
            }
            else if (dto.OslcLinks != null && dto.OslcLinks.Length > 0)
            {
                String decodedValue = null;

                // The link description is HTML-decoded, so "&amp;" becomes "&".
                if (!string.IsNullOrEmpty(dto.OslcLinks[0].LocalDescription))
                {
                    decodedValue = System.Web.HttpUtility.HtmlDecode(dto.OslcLinks[0].LocalDescription);
                }

                // For a null or empty description, decodedValue stays null and the raw description
                // is used unchanged.
                workitemName = decodedValue == null ? dto.OslcLinks[0].LocalDescription : decodedValue;
            }

            if (!string.IsNullOrEmpty(workitemName) && !string.IsNullOrEmpty(comment))
            {
                comment = string.Format("{0} - ", workitemName) + comment;     
            }
            else if (!string.IsNullOrEmpty(workitemName) && string.IsNullOrEmpty(comment))
            {
                comment = workitemName;
            }
            //If workItems && comment is empty, set comment as NoComment.
            if ((string.IsNullOrEmpty(comment)))
            {
                comment = FilesystemUIResources.NoComment;
            }
            return comment;
        }
	}

}
