/*
 * Shows change set search results in a list and keeps those rows current. LoadResults installs an
 * empty collection and, for inputs described with this view's ID, runs the input's Compute in a
 * background operation. WorkerCompleted then copies the input's SearchEntries into the collection
 * on the UI thread. Separately, a ChangeSetsRefreshed event from the shared SCM mediator selects
 * the listed change sets it names, fetches fresh data for them and updates those rows in place.
 * Double-click, Enter and the context menu all act on the current selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.search;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.search.events;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm;
using com.ibm.team.repository.dtos;


namespace com.ibm.team.filesystem.ui.searchui
{
	/// <summary>
	/// Interaction logic for ChangeSetResultListView.xaml
	/// </summary>
	public partial class ChangeSetResultListView : SearchResultUserControl
	{
		public ChangeSetResultListView(SearchView searchView)
		{
			InitializeComponent();
            this.searchView = searchView;

            dateModifiedColumn.Header = FilesystemUIResources.LastModified;

			// The mediator is a shared instance, so this subscription keeps the view reachable
			// until Dispose removes it.
			ScmEventMediator.DefaultInstance.ChangeSetsRefreshed += new EventHandler<ChangeSetOperationEventArgs>(HandleChangeSetsRefreshEvent);

			// Pressing Enter on the list opens the selection the same way a double-click does.
			changesetListView.KeyDown += new KeyEventHandler(OnKeyDown);
		}

		/// <summary>
		/// LoadResults compares this value with ISearchInput.Description, and it is also passed to
		/// the progress dialog.
		/// </summary>
		public static string ID = "ChangeSet";

        private readonly SearchView searchView;

        public override void LoadResults(ISearchInput input)
        {
            searchView.Cursor = Cursors.Wait;
            // A fresh empty collection replaces any previous results before the search starts. The
            // refresh path later looks for this same collection type in DataContext.
            changesetListView.DataContext = new ObservableCollection<ChangesetViewObject>();

            // Only inputs described with this view's ID are computed; other inputs leave the list
            // empty and clear the wait cursor.
            if (input.Description.Equals(ID))
            {
                FetchAndLoadResults(input);
            }
            else
            {
                searchView.Cursor = null;
            }
        }

		public override void Dispose()
		{
            changesetListView.DataContext = null;
            // Removing a new delegate for the same method and target works because delegates
            // compare by method and target.
            ScmEventMediator.DefaultInstance.ChangeSetsRefreshed -= new EventHandler<ChangeSetOperationEventArgs>(HandleChangeSetsRefreshEvent);

            base.Dispose();
		}

		private void FetchAndLoadResults(ISearchInput input)
		{
         	IProgressViewer viewer = new ProgressMonitorDialog(searchView, ID);
			OperationRunner<ISearchInput, object> loader =
				   new OperationRunner<ISearchInput, object>(viewer);
            loader.Run(WorkerRun, input, WorkerCompleted);
		}

		/// <summary>
		/// Returns null because WorkerCompleted never reads its result argument.
		/// </summary>
		private object WorkerRun(ISearchInput arg, IProgressMonitor monitor)
		{
			// note that we are always going to use the results from an ISearchInput from here on
			arg.Compute(monitor);
			return null;
		}

        /// <summary>
        /// Cancellation and errors both return to the search view's initial page. The finally block
        /// clears the wait cursor set in LoadResults on every path, including those early returns.
        /// </summary>
        private void WorkerCompleted(ISearchInput input, object result, bool isCancelled, Exception error)
		{
            try
            {
                if (isCancelled)
                {
                    searchView.SetInitialPage();
                    return;
                }
                if (error != null)
                {
                    ExceptionHandler.Handle(FilesystemUIResources.ChangeSets,
                                            FilesystemUIResources.ProblemComputingChangeSets,
                                            error);
                    searchView.SetInitialPage();
                    return;
                }
                searchView.SetLabelContent(FilesystemUIResources.SearchChangeSetsCaption);
                ObservableCollection<ChangesetViewObject> collection = changesetListView.DataContext as ObservableCollection<ChangesetViewObject>;
                // CheckAccess is true only on the list's dispatcher thread. If it fails, or
                // DataContext no longer holds the expected collection, no results are shown.
                if (collection != null && changesetListView.CheckAccess())
                {
                    collection.Clear();
                    if (input.SearchEntries.Count > 0)
                    {
                        foreach (ISearchResultObject elem in input.SearchEntries)
                        {
                             collection.Add(elem as ChangesetViewObject);
                        }
                        // Selects the first row once the list is filled. With no entries, the
                        // initial page shows a no-change-sets message instead.
                        changesetListView.SetValue(ListView.SelectedIndexProperty, 0);
                    }
                    else
                    {
                        this.searchView.SetInitialPage(FilesystemUIResources.NoChangeSets);
                    }
                }
            }
            finally
            {
                searchView.Cursor = null;
            }

		}

		/// <summary>
		/// Fetches current data for the given IDs in the background and reports progress on the
		/// status bar instead of in a dialog. The result is passed to UpdateComplete.
		/// </summary>
		private void RefreshCollection(ChangeSetOperationEventArgs changeSets)
		{
			IProgressViewer viewer = new VsStatusbarProgressViewer(searchView, FilesystemUIResources.UpdatingSameOccurrences);
			OperationRunner<ChangeSetOperationEventArgs, ChangeSetSyncDTO[]> loader =
				   new OperationRunner<ChangeSetOperationEventArgs, ChangeSetSyncDTO[]>(viewer);
			loader.Run(RunUpdate, changeSets, UpdateComplete);
		}

		private ChangeSetSyncDTO[] RunUpdate(ChangeSetOperationEventArgs argument, IProgressMonitor monitor)
		{
			return ChangeSetSearchData.GetChangeSets(argument.RepositoryURL, argument.ChangeSetIdList, new SubProgressMonitor(monitor, 80));
		}

        private void UpdateComplete(ChangeSetOperationEventArgs argument, ChangeSetSyncDTO[] result, bool isCanceled, Exception error)
		{
            // The caption is reset before the cancel and error checks, so it is restored on every
            // outcome.
            searchView.SetLabelContent(FilesystemUIResources.SearchChangeSetsCaption);

			if (isCanceled)
			{
				return;
			}
			if (error != null)
			{
				ExceptionHandler.Handle(FilesystemUIResources.ChangeSets,
										FilesystemUIResources.ProblemComputingChangeSets,
										error);
				return;
			}

			if (result != null && result.Length > 0)
			{
				ObservableCollection<ChangesetViewObject> collection = changesetListView.DataContext as ObservableCollection<ChangesetViewObject>;
				if (collection != null && changesetListView.CheckAccess())
				{
					// Indexes the shown rows by change set ID. If two rows share an ID, only the
					// last one stored in the table is updated.
					Hashtable ht = new Hashtable();
					foreach (ChangesetViewObject viewObj in collection)
					{
						ht[viewObj.ChangeSetID] = viewObj;
					}
					foreach (ChangeSetSyncDTO  elem in result)
					{
						// Returned change sets that are no longer in the list are skipped.
						if (ht.ContainsKey(elem.ChangeSetItemId))
						{
							UpdateViewObject(elem, ht[elem.ChangeSetItemId] as ChangesetViewObject);
						}
					}
				}
			}
		}

		/// <summary>
		/// Menu contributions are looked up from the change set wrappers, but the contributed items
		/// receive the selection of view objects.
		/// </summary>
		private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;
			if (null == element)
			{
				return;
			}
			ContextMenu menu = element.ContextMenu;
			Selection  selectedWrapper;
			Selection csWrapper;
			GetWrappers(out selectedWrapper, out csWrapper);
			ContributedMenuItem[] contributions = ContextMenuHelper.GetContextMenuItemContributions(csWrapper);
			ContextMenuHelper.ContributeItemsToContextMenu(selectedWrapper, contributions, menu);
		}

		private void OnDoubleClick(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;
			if (element == null)
			{
				return;
			}
			// Walks up the visual tree from the clicked element. Only clicks inside a list row
			// reach RaiseEvent, so double-clicks on empty space do nothing.
			DependencyObject d = e.OriginalSource as DependencyObject;
			while (d != null && !(d is ListViewItem))
			{
				d = VisualTreeHelper.GetParent(d);
			}
			if (null == d)
			{
				return;
			}
			RaiseEvent(sender);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;
			if (null == element)
			{
				return;
			}
			if (e.Key != Key.Return)
			{
				return;
			}
			RaiseEvent(sender);
		}

		/// <summary>
		/// Items in the selection that are not search results are dropped. The first result's
		/// repository URL is sent for the whole list: for example, rows from repositories R1 and R2
		/// are raised together under R1.
		/// </summary>
		private void RaiseEvent(object sender)
		{
			if (changesetListView.SelectedItems.Count <= 0)
			{
				return;
			}
			List<ISearchResultObject> searchObjects = new List<ISearchResultObject>();
			foreach (object obj in changesetListView.SelectedItems)
			{
				if (obj is ISearchResultObject)
				{
					searchObjects.Add((ISearchResultObject)obj);
				}
			}
			if (searchObjects.Count > 0)
			{
				SearchResultsEventMediator.DefaultInstance.RaiseDoubleClickedEvent(sender,
																					searchObjects[0].RepositoryURL,
																					searchObjects);
			}
		}

        private void HandleChangeSetsRefreshEvent(object sender, ChangeSetOperationEventArgs refreshedChangeSets)
        {
            // Skipped when no result collection is attached, such as after Dispose.
            if (changesetListView.DataContext != null)
            {
                List<string> refreshList = GetChangeSetsToRefresh(refreshedChangeSets);
                if (refreshList.Count != 0)
                {
                    RefreshCollection(new ChangeSetOperationEventArgs(refreshedChangeSets.RepositoryURL, refreshList));
                }
            }
        }

        /// <summary>
        /// Keeps only IDs that are listed and come from the same repository. For example, rows A
        /// and B from repository R and an event for R naming B and C give [B]. An event from
        /// another repository gives an empty list, and the caller then fetches nothing.
        /// </summary>
        private List<string> GetChangeSetsToRefresh(ChangeSetOperationEventArgs refreshedChangeSets)
        {
            List<string> refreshList = new List<string>();
            ObservableCollection<ChangesetViewObject> objectList =
				  changesetListView.DataContext as ObservableCollection<ChangesetViewObject>;
            if (objectList != null && objectList.Count > 0)
            {
                Hashtable matchedCS = new Hashtable();
                foreach (ChangesetViewObject elem in objectList)
                {
                    matchedCS[elem.ChangeSetID] = elem;
                }
                ChangesetViewObject elem1;
                foreach (string csId in refreshedChangeSets.ChangeSetIdList)
                {
                    if (matchedCS.ContainsKey(csId))
                    {
                        elem1 = matchedCS[csId] as ChangesetViewObject;
                        if ((elem1 != null) &&
                            elem1.RepositoryURL.Equals(refreshedChangeSets.RepositoryURL))
                        {
                            refreshList.Add(csId);
                        }
                    }
                }
            }
            return refreshList;
        }

        /// <summary>
        /// Setting Comment and calling SetIcon raise PropertyChanged, so the bound row redraws. DTO
        /// is replaced without notification, but later context menus read it when building
        /// wrappers.
        /// </summary>
        private static void UpdateViewObject(ChangeSetSyncDTO elem, ChangesetViewObject viewObject)
        {
            if (elem != null && viewObject != null)
            {
                viewObject.DTO = elem;
                viewObject.Comment = ChangeSetSearchData.GetChangeSetComment(elem);
                viewObject.SetIcon(ChangeSetSearchData.GetIconType(elem));
            }
        }

		/// <summary>
		/// Every selected view object goes into selectedWrapper, but only those whose DTO is a
		/// ChangeSetSyncDTO get a ChangeSetWrapper, so csWrapper can be smaller. With nothing
		/// selected, both remain null.
		/// </summary>
		private void GetWrappers(out Selection selectedWrapper, out Selection csWrapper)
		{
			selectedWrapper = null;
			csWrapper = null;
			if (changesetListView.SelectedItems.Count <= 0)
			{
				return;
			}
			List<ChangeSetWrapper> csWrappers = new List<ChangeSetWrapper>(changesetListView.SelectedItems.Count);
			List<ChangesetViewObject> viewObjects = new List<ChangesetViewObject>(changesetListView.SelectedItems.Count);
			foreach (object o in changesetListView.SelectedItems)
			{
				ChangesetViewObject viewObject = o as ChangesetViewObject;
				if (viewObject != null)
				{
					viewObjects.Add(viewObject);

					ChangeSetSyncDTO dto = viewObject.DTO as ChangeSetSyncDTO;
					if (dto != null)
					{
                        WrapperContext scontext = WrapperContext.STATE3;
						csWrappers.Add(new ChangeSetWrapper(viewObject.RepositoryURL, null, dto.ComponentItemId, dto.ComponentName, dto.ChangeSetItemId, dto.ChangeSetComment, null, dto, scontext));
					}
				}
			}
			selectedWrapper = Selection.Create(this, viewObjects);
			csWrapper = Selection.Create(this, csWrappers);
		}
	} // class
}
