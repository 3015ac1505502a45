using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.changesummary.view
{
	/// <summary>
	/// State behind the change summary window. Change notifications let WPF bindings track the
	/// details pane state.
	/// </summary>
	public class ChangeSummaryViewModel : INotifyPropertyChanged
	{
		private bool isDetailsPaneVisible;

		public bool IsDetailsPaneVisible
		{
			get
			{
				return isDetailsPaneVisible;
			}
			set
			{
				this.isDetailsPaneVisible = value;

				// Show/hide the Details pane
				OnPropertyChanged("IsDetailsPaneVisible");
				// The image is derived from the visibility flag, so bindings must be told it
				// changed too. Both events fire even if the value is unchanged.
				OnPropertyChanged("DetailsPaneVisibleImage");
			}
		}

		public ImageSource DetailsPaneVisibleImage
		{
			get
			{
				// The checked image marks the menu state; null shows no image while the pane is
				// hidden.
				if (this.IsDetailsPaneVisible == true)
					return ImagePool.GetImageSource("checked.gif");

				return null;
			}
		}

		// Currently selected item in the tree
		public ChangeSummaryTreeItem Selection
		{
			get;
			set;
		}

		internal ChangeSummaryPage LoadedPage
		{
			get;
			set;
		}

		public bool CanShowDetailsPane
		{
			get
			{
				// The details pane is offered only while the result page is loaded.
				return ChangeSummaryPage.ResultPage == this.LoadedPage;
			}
		}

		// Collection of the items shown in the details pane..
		public WorkerThreadObservableCollection<DetailPaneViewItem> DetailsPaneItemsCollection
		{
			get;
			private set;
		}

		public string WorkspaceId
		{
			get;
			internal set;
		}

		public string WorkspaceName
		{
			get;
			internal set;
		}

		// ScmConsolidatedChangesReport object
		public ScmConsolidatedChangesReport ConsolidatedChangesReport
		{
			get;
			set;
		}

		// List of ScmConsolidatedChangesPathReport objects
		// The above consolidatedChangesReport object may not have the complete set of details
		// For example, thats there are memebers objects in ScmConsolidatedChangesPathReport
		// but those members don't exist in the ConsolidatedChangesReport.ChangeSets array
		public List<ScmConsolidatedChangeSetsPathReport> ConsolidatedChangesPathReports
		{
			get;
			internal set;
		}

		public ConsolidatedChangeSetsParseResult ConsolidatedChangeSetsParseResult
		{
			get;
			set;
		}

		public IDictionary<string, ChangeSetWrapper> CsId2CsWrapperMap
		{
			get;
			private set;
		}

		public IDictionary<string, ComponentWrapper> ComponentId2ComponentWrapperMap
		{
			get;
			private set;
		}

		public string RepositoryURI
		{
			get;
			private set;
		}

		// Local cache for the contributor details
		private Dictionary<string, ScmContributor> KnownContributorCache = new Dictionary<string, ScmContributor>();

		public ChangeSummaryViewModel()
		{
			DetailsPaneItemsCollection = new WorkerThreadObservableCollection<DetailPaneViewItem>();

			// Starts as empty strings rather than null, so bindings and callers always get a
			// non-null value before a workspace is set.
			this.WorkspaceId = string.Empty;
			this.WorkspaceName = string.Empty;

			this.CsId2CsWrapperMap = new Dictionary<string, ChangeSetWrapper>();
			this.ComponentId2ComponentWrapperMap = new Dictionary<string, ComponentWrapper>();
			this.RepositoryURI = string.Empty;

			this.ConsolidatedChangesReport = null;
			this.ConsolidatedChangeSetsParseResult = null;
			this.ConsolidatedChangesPathReports = new List<ScmConsolidatedChangeSetsPathReport>();
		}

		// Parses the input array of change sets and populates internal data structures
		// This is called only once till now
		// This is the first thing called after invoking the changesummary commands..
		public bool ParseInputChangeSets(ChangeSetWrapper[] csWrappers)
		{
			// Null or empty input is rejected before any state changes.
			if(null == csWrappers || 0 >= csWrappers.Length)
			{
				RTCTrace.Msg(TraceLevel.Error, "ChangeSummaryViewModel.ParseInputChangeSets(): Invalid input; returning");
				return false;
			}

			// Populate internal data structures..
			if(!ChangeSummaryUtil.ValidateInputChangeSets(csWrappers))
			{
				RTCTrace.Msg(TraceLevel.Error, "ChangeSummaryViewModel.ParseInputChangeSets(): Error while validating input change sets");
				return false;
			}

			// Cleared only after validation passes, so a rejected call leaves the maps from the
			// previous successful parse untouched.
			this.CsId2CsWrapperMap.Clear();
			this.ComponentId2ComponentWrapperMap.Clear();

			// Change Set Wrappers
			foreach(ChangeSetWrapper csWrapper in csWrappers)
			{
				if(string.IsNullOrEmpty(csWrapper.ChangeSetId))
				{
					RTCTrace.Msg(TraceLevel.Error, "ChangeSummaryViewModel.ParseInputChangeSets(): Invalid change set id; skipping..");
					continue;
				}

				// A repeated change set id overwrites the earlier wrapper. A change set with bad
				// component data is still indexed here, so this map can hold ids that have no
				// entry in the component map.
				this.CsId2CsWrapperMap[csWrapper.ChangeSetId] = csWrapper;

				if(string.IsNullOrEmpty(csWrapper.ComponentId) || null == csWrapper.ComponentWrapper)
				{
					RTCTrace.Msg(TraceLevel.Error, "ChangeSummaryViewModel.ParseInputChangeSets(): Invalid component information; skipping..");
					continue;
				}

				this.ComponentId2ComponentWrapperMap[csWrapper.ComponentId] = csWrapper.ComponentWrapper;
			}

			// Repository URI
			this.RepositoryURI = csWrappers[0].RepositoryURL;

			return true;
		}

		public void ClearDetailsPaneItemsCollection()
		{
			this.DetailsPaneItemsCollection.Clear();
		}

		public void AddItemToDetailsPaneItemsCollection(DetailPaneViewItem item)
		{
			this.DetailsPaneItemsCollection.Add(item);
		}

		//Populates the Author information for the collection of DetailPaneViewItem
		// instances in the itemsList argument
		internal void PopulateAuthorInformation(ITeamRepository repository, List<DetailPaneViewItem> itemsList, IProgressMonitor monitor)
		{
			// Contributor Id list
			List<String> contributorIdList = new List<string>();

			// Prepare a list of contributor ids which are not already in the cache
			foreach(DetailPaneViewItem viewItem in itemsList)
			{
				string contributorId = viewItem.CreatorHandle.ItemId;	// Item Handle is item Id except for workspace, snapshot, components..
				bool isContributorInCache = this.KnownContributorCache.ContainsKey(contributorId);

				// Checking the list as well keeps each missing id to a single entry when several
				// items share a creator.
				if(false == isContributorInCache && false == contributorIdList.Contains(contributorId))
				{
					// Only in the above case, populate the list..
					contributorIdList.Add(contributorId);
				}
			}

			// Make the REST api call to fetch the contributor details only if there are contributors whose details aren't present in the cache
			if(0 < contributorIdList.Count)
			{
				ScmContributorList contributorList = GetContributors(repository, contributorIdList, monitor);

				// Populate the cache with the contributor details..
				foreach(ScmContributor contributor in contributorList.Contributors)
				{
					// The guard keeps Add from throwing if the response repeats an id or returns
					// one that is already cached.
					if(!this.KnownContributorCache.ContainsKey(contributor.ItemId))
						this.KnownContributorCache.Add(contributor.ItemId, contributor);
				}
			}

			// Finally populate the incoming list of DetailPaneViewItem
			foreach(DetailPaneViewItem viewItem in itemsList)
			{
				string contributorId = viewItem.CreatorHandle.ItemId;	// Item Handle is item Id except for workspace, snapshot, components..

				// Ids the server did not return are never cached, so their author stays null and
				// they are requested again on the next call.
				viewItem.Author = (this.KnownContributorCache.ContainsKey(contributorId)) ? this.KnownContributorCache[contributorId].Name : null;
			}
		}

		private ScmContributorList GetContributors(ITeamRepository repository, List<string> contributorIds, IProgressMonitor monitor)
		{
			return ScmClient.DefaultInstance.GetUserDetails(repository, contributorIds, monitor);
		}

		//Event generated whenever public properties change
		public event PropertyChangedEventHandler PropertyChanged;

		//Fire an event whenever property is changed.
		protected void OnPropertyChanged(string propertyName)
		{
			//This is thread safe since a delegate is immutable
			PropertyChangedEventHandler changedDelegate = this.PropertyChanged;
			if (null != changedDelegate)
				changedDelegate(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
