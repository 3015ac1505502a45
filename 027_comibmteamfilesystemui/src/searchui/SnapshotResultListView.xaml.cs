/*
 * Shows snapshot search results in a list and builds their context menu. LoadResults resets the
 * list to an empty ObservableCollection. For inputs whose description is the ID, it runs the
 * input's Compute on a worker through OperationRunner with a progress dialog. WorkerCompleted
 * copies the computed entries into that collection. On cancel or error it instead returns the
 * search view to its initial page, and it clears the wait cursor on every path.
 * OnContextMenuOpening wraps the selected snapshots into two selections and fills a new context
 * menu from the contributions that ContextMenuHelper finds for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using com.ibm.team.foundation.search;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.search.data;

using com.ibm.team.foundation.core.operationrunner;

using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.ui.searchdata;
using System.Collections.ObjectModel;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui;
using com.ibm.team.filesystem.ui.menucontributions;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.ui.resources;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for SnapshotResultListView.xaml
    /// </summary>
    public partial class SnapshotResultListView : SearchResultUserControl
    {


        /// <summary>
        /// The owner view whose cursor, label and initial page this control drives.
        /// </summary>
        private SearchView searchView;

        public SnapshotResultListView(SearchView searchView)
            : base()
        {
            InitializeComponent();
            this.searchView = searchView;
        }

        public override void LoadResults(ISearchInput input)
        {
            searchView.Cursor = System.Windows.Input.Cursors.Wait;

            // A fresh empty collection is installed before the ID check, so earlier results are
            // cleared even for inputs this view does not fetch.
            snapshotListView.DataContext = new ObservableCollection<SnapshotViewObject>();
            // Only inputs whose description matches ID are fetched here; any other input returns
            // right away, and the wait cursor set above is cleared.
            if (!input.Description.Equals(ID))
            {
                searchView.Cursor = null;
                return;
            }

            FetchAndLoadResults(input);

        }

        /// <summary>
        /// Compared with the input description in LoadResults and used as the progress dialog
        /// title.
        /// </summary>
        public static string ID = "Snapshot";

        public override void Dispose()
        {
            // Detaches the result collection before the base disposal.
            snapshotListView.DataContext = null;
            base.Dispose();
        }

        private void FetchAndLoadResults(ISearchInput input)
        {
            IProgressViewer progressViewer = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(searchView, ID);
            OperationRunner<ISearchInput, object> runner = new OperationRunner<ISearchInput, object>(progressViewer);
            runner.Run(WorkerRun, input, WorkerCompleted);
        }

        private Object WorkerRun(ISearchInput arg, IProgressMonitor monitor)
        {
            // Compute fills input.SearchEntries, which WorkerCompleted reads, and the returned
            // value is not used.
            arg.Compute(monitor);

            return null;
        }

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
                    ExceptionHandler.Handle(FilesystemUIResources.FetchingSnapshots, FilesystemUIResources.ErrorFetchingSnapshots, error);
                    searchView.SetInitialPage();
                    return;
                }

                // Entries are added only when the DataContext is still the collection from
                // LoadResults and the call is on the list's dispatcher thread. Otherwise the list
                // is left as it is, but the caption and selection below still apply.
                ObservableCollection<SnapshotViewObject> obsCol = snapshotListView.DataContext as ObservableCollection<SnapshotViewObject>;
                if (obsCol != null && snapshotListView.CheckAccess())
                {
                    obsCol.Clear();
                    if (input.SearchEntries.Count > 0)
                    {
                        foreach (ISearchResultObject result2 in input.SearchEntries)
                        {
                            // The as cast turns any entry that is not a SnapshotViewObject into a
                            // null item in the list.
                            obsCol.Add(result2 as SnapshotViewObject);
                        }
                    }
                    else
                    {
                        // An empty result leaves the list empty and shows the no-snapshots text on
                        // the initial page.
                        searchView.SetInitialPage(FilesystemUIResources.NoSnapshots);
                    }
                }

                searchView.SetLabelContent(FilesystemUIResources.SearchSnapshotsCaption);
                snapshotListView.SetValue(ListView.SelectedIndexProperty, 0);
            }
            finally
            {
                // Clears the wait cursor set in LoadResults on every path, including the early
                // returns above.
                searchView.Cursor = null;
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marked handled first, so the default context menu is suppressed even when no menu is
            // built below.
            e.Handled = true;

            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            if (snapshotListView.SelectedItems.Count == 0)
            {
                return;
            }

            // Only the first item is checked for null, and the menu itself is built from the whole
            // selection.
            SnapshotViewObject view = (SnapshotViewObject)snapshotListView.SelectedItems[0];
            if (view == null)
            {
                return;
            }

            ContextMenu menu = new ContextMenu();

            Selection selectedWrapper;
            Selection wsWrapper;
            GetWrappers(out selectedWrapper, out wsWrapper);

            // Contributions are looked up from the snapshot wrappers and then applied to the
            // selection of view objects.
            ContributedMenuItem[] contextMenuItemContributions = ContextMenuHelper.GetContextMenuItemContributions(wsWrapper);
            ContextMenuHelper.ContributeItemsToContextMenu(selectedWrapper, contextMenuItemContributions, menu);

            menu.IsEnabled = true;
            menu.IsOpen = true;
            // The menu is opened directly and also attached to the element.
            element.ContextMenu = menu;
        }

        private void GetWrappers(out Selection selectedWrapper, out Selection wsWrapper)
        {
            //wsWrapper is holder for the primary wrapper object, and selectedWrapper is the holder
            //for all the selected items.
            selectedWrapper = null;
            wsWrapper = null;

            // Both outputs stay null when nothing is selected.
            if (snapshotListView.SelectedItems.Count <= 0)
            {
                return;
            }

            List<SnapshotViewObject> selectedSnapshots = new List<SnapshotViewObject>(snapshotListView.SelectedItems.Count);
            List<Wrapper> snapshotWrappers = new List<Wrapper>(snapshotListView.SelectedItems.Count);
            foreach (Object item in snapshotListView.SelectedItems)
            {
                SnapshotViewObject selected = item as SnapshotViewObject;
                if (selected != null)
                {
                    selectedSnapshots.Add(selected);
                    BaselineSetDTO baselineSet = selected.DTO as BaselineSetDTO;
                    // A selected item whose DTO is not a BaselineSetDTO appears in selectedWrapper
                    // but gets no SnapshotWrapper, so the two selections can differ in length.
                    if (baselineSet != null)
                    {
                        Wrapper wrapper = new SnapshotWrapper(selected.RepositoryURL, selected.ParentDTO, baselineSet.ItemId, selected.Name, baselineSet.Comment, baselineSet);
                        snapshotWrappers.Add(wrapper);
                    }
                }
            }

            selectedWrapper = Selection.Create(this, selectedSnapshots);
            wsWrapper = Selection.Create<Wrapper>(this, snapshotWrappers);
        }
    }
}
