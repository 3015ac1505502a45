/*
 * Shows component search results in a list view and offers a context menu for them. LoadResults
 * sets a wait cursor and replaces the list's collection with an empty one. For input whose
 * description matches this view's ID, it runs the search on a background operation runner behind a
 * progress dialog. WorkerCompleted then fills the collection from the input's search entries, sets
 * the search view's caption, selects the first row and clears the cursor in a finally block; a
 * cancelled or failed search returns the search view to its initial page instead. The context menu
 * builds two selections from the selected rows, one of view objects and one of component wrappers,
 * and uses them to gather and place contributed menu items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.search.data;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.ui.searchui
{
    public partial class ComponentResultListView : com.ibm.team.foundation.search.SearchResultUserControl
    {
        /// <summary>
        /// Compared with the search input's description to decide whether this view fetches
        /// results.
        /// </summary>
        public static String ID = "Component";

        /// <summary>
        /// Supplies the cursor, caption and initial page set around these results, and serves as
        /// the owner of the progress dialog.
        /// </summary>
        private SearchView searchView;

        public ComponentResultListView(SearchView searchView)
        {
            InitializeComponent();
            this.searchView = searchView;
        }

        #region Custom context menu support
        /// <summary>
        /// Display the componentListView's context menu
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marked handled at the start so the framework's default menu does not open, including
            // on the early returns below.
            e.Handled = true;

            FrameworkElement contextMenuItem = sender as FrameworkElement;
            if (contextMenuItem == null)
                return;

            // context menu
            if (componentListView.SelectedItems.Count <= 0 || componentListView.SelectedItems.Count > 2)
            {
                return;
            }

            // This is a direct cast, so the first selected row is expected to be a component view
            // object.
            ComponentViewObject viewObj = (ComponentViewObject)componentListView.SelectedItems[0];
            if (viewObj == null)
            {
                return;
            }

            Selection selectedWrapper = null;
            Selection wsWrapper = null;
            GetWrappers(out selectedWrapper, out wsWrapper);

            // display the menu
            ContextMenu ctxMenu = new ContextMenu();
            // Contributions are looked up through the wrapper selection, which holds only rows
            // with a component DTO, but are placed using the view-object selection.
            ContributedMenuItem[] contributedItems =
                ContextMenuHelper.GetContextMenuItemContributions(wsWrapper);
            ContextMenuHelper.ContributeItemsToContextMenu(selectedWrapper, contributedItems, ctxMenu);
            ctxMenu.IsEnabled = true;
            ctxMenu.IsOpen = true;
            // Assigning the opened menu to the sender attaches it to the element it was opened on.
            contextMenuItem.ContextMenu = ctxMenu;
        }

        /// <summary>
        /// Both outputs stay null when nothing is selected. Rows that are not component view
        /// objects are skipped. Rows whose DTO is not a component join only the view-object
        /// selection, so three selected rows, one of them without a component DTO, give selections
        /// of three and two items.
        /// </summary>
        private void GetWrappers(out Selection selectedWrapper, out Selection wsWrapper)
        {
            selectedWrapper = null;
            wsWrapper = null;
            if (componentListView.SelectedItems.Count <= 0)
            {
                return;
            }
            List<Wrapper> wrappers = new List<Wrapper>(componentListView.SelectedItems.Count);
            List<ComponentViewObject> reposObjects =
                new List<ComponentViewObject>(componentListView.SelectedItems.Count);

            foreach (object item in componentListView.SelectedItems)
            {
                ComponentViewObject reposObj = item as ComponentViewObject;
                if (reposObj == null)
                {
                    continue;
                }

                reposObjects.Add(reposObj);

                ScmComponent dto = reposObj.DTO as ScmComponent;
                if (dto != null)
                {
                    Wrapper wrapper = new ComponentWrapper(reposObj.RepositoryURL, dto.ItemId,
                        dto.Name, dto);
                    wrappers.Add(wrapper);
                }
            }

            // Both selections name this control as their source.
            selectedWrapper = Selection.Create<ComponentViewObject>(
                 this,
                 reposObjects);
            wsWrapper = Selection.Create<Wrapper>(this, wrappers);
        }
        #endregion Custom context menu support

        #region SearchResultControl methods...

        /// <summary>
        /// Load the results according to the given search input object
        /// </summary>
        override public void LoadResults(ISearchInput input)
        {
            // The wait cursor is cleared in WorkerCompleted. If the description does not match, no
            // worker runs and the cursor is cleared here.
            searchView.Cursor = Cursors.Wait;

            // Clear results to start over
            componentListView.DataContext = new ObservableCollection<ComponentViewObject>();

            // Only input described by this view's ID is fetched; any other input leaves the list
            // freshly emptied.
            if (input.Description.Equals(ID))
            {
                // load the results
                FetchAndLoadResults(input);
            }
            else
            {
                searchView.Cursor = null;
            }
        }

        /// <summary>
        /// Do some cleanup
        /// </summary>
        override public void Dispose()
        {
            // Detaches the result collection from the list before the base cleanup runs.
            componentListView.DataContext = null;
            base.Dispose();
        }

        #endregion SearchResultControl methods...


        #region Search validation
        private void FetchAndLoadResults(ISearchInput input)
        {
            // Create a progress monitor using the Searchview's control as the owning Window.
            IProgressViewer monitor = new ProgressMonitorDialog(searchView, ID);
            OperationRunner<ISearchInput, Object> runner = new OperationRunner<ISearchInput, object>(monitor);

            // WorkerRun computes off the UI thread, and WorkerCompleted receives the input, the
            // cancel flag and any error.
            runner.Run(WorkerRun, input, WorkerCompleted);
        }

        /// This is the function that runs in a background thread
        private Object WorkerRun(ISearchInput arg, IProgressMonitor monitor)
        {
            // The completion handler reads the entries from the input itself, so the worker's
            // return value is null.
            arg.Compute(monitor);
            return null;
        }

        private void WorkerCompleted(ISearchInput input, Object result, bool isCancelled, Exception error)
        {
            try
            {
                // A cancelled search shows no results, and the view goes back to its initial page.
                if (isCancelled)
                {
                    searchView.SetInitialPage();
                    return;
                }
                if (error != null)
                {
                    ExceptionHandler.Handle(FilesystemUIResources.FetchingComponents,
                        FilesystemUIResources.ProblemFetchingComponents, error);
                    searchView.SetInitialPage();
                    return;
                }

                // This is the collection LoadResults installed; if it was replaced by null, as
                // Dispose does, the cast yields null and nothing is added.
                ObservableCollection<ComponentViewObject> results =
                         componentListView.DataContext as ObservableCollection<ComponentViewObject>;

                // The collection is filled only on the list's own thread; otherwise the list stays
                // empty, though the caption and selection are still set.
                if (results != null && componentListView.CheckAccess())
                {
                    results.Clear();
                    foreach (ISearchResultObject inputResult in input.SearchEntries)
                    {
                        results.Add(inputResult as ComponentViewObject);
                    }
                }

                searchView.SetLabelContent(FilesystemUIResources.SearchComponentsCaption);
                // Selects the first row of the loaded results.
                componentListView.SetValue(Selector.SelectedIndexProperty, 0);
            }
            finally
            {
                searchView.Cursor = null;
            }
        }
        #endregion // Search validation
    }
}
