/*
 * Supplies a search input that lists the snapshots of one workspace or stream, optionally narrowed
 * by name prefix and creator. Compute fetches the snapshots through the default FilesystemClient
 * and refills the observable SearchEntries collection with SnapshotViewObject entries. Each entry
 * is tied to the WorkspaceWrapper that was built or passed in at construction. The filter fields
 * are read-only, so every Compute run applies the same criteria.
 */
using System;
using System.Collections.ObjectModel;
using com.ibm.team.filesystem.ui;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.search.data;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.repository.dtos;
namespace com.ibm.team.filesystem.ui.searchdata
{
    class SnapshotSearchData : ISearchInput
    {
        private readonly string repositoryURL;
        private readonly string id;
        private readonly ObservableCollection<ISearchResultObject> resultCollection;
        private readonly string workspaceID;
        private readonly string prefix;
        /// <summary>
        /// A null or empty owner id turns off the creator filter.
        /// </summary>
        private readonly string ownerItemID;
        private readonly WorkspaceWrapper workspaceWrapper;


        /// <summary>
        /// Builds its own WorkspaceWrapper from the ids and name, passing null for two of its
        /// arguments.
        /// </summary>
        public SnapshotSearchData(string id, string repositoryURL, string ownerItemID, string workspaceID, string workspaceName, string prefix, bool parentIsStream)
        {
            this.id = id;
            this.repositoryURL = repositoryURL;
            this.ownerItemID = ownerItemID;
            this.workspaceID = workspaceID;
            this.prefix = prefix;
            this.resultCollection = new ObservableCollection<ISearchResultObject>();
            this.workspaceWrapper = new WorkspaceWrapper(repositoryURL, workspaceID, workspaceName, null, null, parentIsStream);
        }

        /// <summary>
        /// This form never filters by creator, and takes the repository URL and workspace id from
        /// the wrapper.
        /// </summary>
        public SnapshotSearchData(string id, string prefix, WorkspaceWrapper workspaceWrapper)
        {
            this.id = id;
            this.prefix = prefix;
            this.repositoryURL = workspaceWrapper.RepositoryURL;
            this.ownerItemID = null;
            this.workspaceID = workspaceWrapper.ItemId;
            this.workspaceWrapper = workspaceWrapper;
            this.resultCollection = new ObservableCollection<ISearchResultObject>();
        }

        public string Description
        {
            // The id given at construction doubles as the description shown for this search.
            get { return id; }
        }

        public ObservableCollection<ISearchResultObject> SearchEntries
        {
            get
            {
                return resultCollection;
            }
        }

        /// <summary>
        /// Of 60 work units, 10 are reported up front and 50 go to GetSnapshots; cancellation is
        /// checked only after the fetch.
        /// </summary>
        public void Compute(IProgressMonitor topMonitor)
        {
            IProgressMonitor monitor = ProgressMonitorUtil.BeginWork(topMonitor, FilesystemUIResources.FetchingSnapshots, 60);
            monitor.Worked(10);
            GetSnapshots(new SubProgressMonitor(monitor, 50));

            ProgressMonitorUtil.CheckCancel(monitor);
            monitor.Done();
        }

        private void GetSnapshots(IProgressMonitor monitor)
        {
            // Within its 100 units, 80 are given to the server call.
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.FetchingSnapshots, 100);
            try	{	

                ParmsWorkspace parms = new ParmsWorkspace() { repositoryUrl = repositoryURL, workspaceItemId = workspaceID };
                GetBaselineSetsDTO baselineSetsResult = client.FilesystemClient.DefaultInstance.GetSnapshots(parms, new SubProgressMonitor(monitor, 80));

                // A null result or null BaselineSets leaves the previous entries untouched;
                // otherwise the collection is cleared and refilled.
                if (baselineSetsResult != null && baselineSetsResult.BaselineSets != null)
                {
                    resultCollection.Clear();
                    foreach (BaselineSetDTO baselineDTO in baselineSetsResult.BaselineSets)
                    {
                        if (ShouldIncludeSnapshot(baselineDTO))
                        {
                            SnapshotViewObject viewObject = new SnapshotViewObject(baselineDTO, workspaceWrapper, repositoryURL);
                            viewObject.Name = baselineDTO.Name;
                            viewObject.DateCreated = baselineDTO.CreationDate;
                            resultCollection.Add(viewObject);
                        }
                    }
                }

                ProgressMonitorUtil.CheckCancel(monitor);
            } finally {
                monitor.Done();
            }
        }

        /// <summary>
        /// Both filters must pass. With prefix "rel", "release-1" is kept but "Release-1" is
        /// dropped, because StartsWith is case-sensitive. The creator must equal ownerItemID
        /// exactly.
        /// </summary>
        private bool ShouldIncludeSnapshot(BaselineSetDTO dto)
        {
            bool shouldInclude = true;
            if (!string.IsNullOrEmpty(prefix))
            {
                shouldInclude = dto.Name.StartsWith(prefix);
            }

            if (shouldInclude && !String.IsNullOrEmpty(ownerItemID))
            {
                shouldInclude = ownerItemID.Equals(dto.CreatorContributorItemId);
            }

            return shouldInclude;
        }

    }
}
