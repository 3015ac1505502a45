/*
 * Shows workspace and stream search results in a list and builds a context menu for the selected
 * rows. LoadResults clears the list and, when the input's Description matches ID, hands the input
 * to an OperationRunner behind a progress dialog. WorkerRun computes the search, and
 * WorkerCompleted copies the input's SearchEntries into the collection bound as the list's
 * DataContext. On right-click, GetWrappers turns the selection into two Selection objects: one
 * holds the view objects, the other holds workspace wrappers. The contributed menu items are
 * looked up from the workspace selection and attached using the view-object selection. The wait
 * cursor set at load is cleared on every completion path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.rest.client;
using System.Collections.ObjectModel;
using com.ibm.team.foundation.search;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Search results list view of workspaces and streams
    /// </summary>
    public partial class WorkspaceStreamResultListView : SearchResultUserControl
    {
        /// <summary>
        /// LoadResults fetches only when the input's Description equals this value, and it also
        /// names the progress dialog.
        /// </summary>
        public static string ID = "WorkspaceOrStream";

        /// <summary>
        /// Parent view whose cursor, caption label and initial page this control drives.
        /// </summary>
        private SearchView searchView;
        
        /// <summary>
        /// Creates workspace and stream search results list view
        /// </summary>
        /// <param name="searchView">Parent view</param>
        public WorkspaceStreamResultListView(SearchView searchView)
        {
            InitializeComponent();

            this.searchView = searchView;
        }

        /**
        * Renders the given workspace and stream search results list view.
        * 
        * @param input
        *            The input to the search results.
        */
        public override void LoadResults(ISearchInput input)
        {
            // The wait cursor is reset in WorkerCompleted's finally block, or here when the
            // Description does not match.
            searchView.Cursor = System.Windows.Input.Cursors.Wait;

            // A fresh empty collection clears earlier results before the fetch. WorkerCompleted
            // later finds and fills this same instance through DataContext.
            workspaceStreamListView.DataContext = new ObservableCollection<WorksapceStreamViewObject>();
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
            // Dropping the DataContext releases the result objects bound to the list before the
            // base control is disposed.
            workspaceStreamListView.DataContext = null;
            base.Dispose();
        }

        private void FetchAndLoadResults(ISearchInput input)
        {
            IProgressViewer progressViewer = new ProgressMonitorDialog(this.searchView, ID);
            OperationRunner<ISearchInput, object> runner = new OperationRunner<ISearchInput, object>(progressViewer);
            // Run calls WorkerRun with the input and a progress monitor, then calls
            // WorkerCompleted with the input, WorkerRun's return value, the cancel flag and any
            // exception.
            runner.Run(WorkerRun, input, WorkerCompleted);
        }

        private object WorkerRun(ISearchInput arg, IProgressMonitor monitor)
        {
            // The null return is ignored. WorkerCompleted reads the entries from the input, not
            // from this result.
            arg.Compute(monitor);
            return null;
        }

        private void WorkerCompleted(ISearchInput input, object result, bool isCancelled, Exception error)
        {
            try
            {
                // Cancellation and errors both send the view back to its initial page without
                // touching the list. The finally block still clears the cursor.
                if (isCancelled)
                {
                    searchView.SetInitialPage();
                    return;
                }
                if (error != null)
                {
                    ExceptionHandler.Handle(FilesystemUIResources.ShowWorkspaceStream, FilesystemUIResources.ProblemFetchingRepositoryObjects, error);
                    searchView.SetInitialPage();
                    return;
                }

                ObservableCollection<WorksapceStreamViewObject> itemList = this.workspaceStreamListView.DataContext as ObservableCollection<WorksapceStreamViewObject>;
                
                // CheckAccess is true only on the thread that owns the list view. On any other
                // thread the list stays empty, but the caption and selection are still set.
                if (itemList != null && this.workspaceStreamListView.CheckAccess())
                {
                    itemList.Clear();
                    if (input.SearchEntries.Count > 0)
                    {
                        foreach (ISearchResultObject obj in input.SearchEntries)
                        {
                            itemList.Add(obj as WorksapceStreamViewObject);
                        }
                    }
                }

                searchView.SetLabelContent(FilesystemUIResources.SearchWorkspaceStreamCaption);
                // Selects the first row. With no entries, no row is selected.
                workspaceStreamListView.SetValue(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, 0);
            }
            finally
            {
                searchView.Cursor = null;
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled first suppresses the element's default menu on every path,
            // so the early returns below leave no menu open.
            e.Handled = true;

            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            // A menu is built only when one or two rows are selected.
            if (this.workspaceStreamListView.SelectedItems.Count <= 0 || this.workspaceStreamListView.SelectedItems.Count > 2)
            {
                return;
            }

            WorksapceStreamViewObject item = (WorksapceStreamViewObject)this.workspaceStreamListView.SelectedItems[0];

            if (item == null)
            {
                return;
            }

            ContextMenu menu = new ContextMenu();
            Selection selectedWrapper;
            Selection workspaceWrapper;
            GetWrappers(out selectedWrapper, out workspaceWrapper);
            // Contributions are chosen by the workspace-wrapper selection, but they are placed
            // into the menu against the view-object selection.
            ContributedMenuItem[] items = ContextMenuHelper.GetContextMenuItemContributions(workspaceWrapper);
            ContextMenuHelper.ContributeItemsToContextMenu(selectedWrapper, items, menu);
            
            // enable the menu
            menu.IsEnabled = true;

            menu.IsOpen = true;
            // Assigning the opened menu to the element keeps it as that element's context menu
            // until the next opening replaces it.
            element.ContextMenu = menu;
        }

        /// <summary>
        /// Both outputs stay null when nothing is selected. Otherwise wsWrapper holds only the
        /// items whose DTO is a WorkspaceListItemDTO, so it can be shorter: two selected rows, one
        /// with another DTO type, give two view objects but one workspace wrapper.
        /// </summary>
        private void GetWrappers(out Selection selectedWrapper, out Selection wsWrapper)
        {
            selectedWrapper = null;
            wsWrapper = null;
            
            if (this.workspaceStreamListView.SelectedItems.Count <= 0)
            {
                return;
            }
            
            List<WorksapceStreamViewObject> selectedItems = new List<WorksapceStreamViewObject>(this.workspaceStreamListView.SelectedItems.Count);
            List<Wrapper> workspaceItems = new List<Wrapper>(this.workspaceStreamListView.SelectedItems.Count);


            
            foreach (Object item in this.workspaceStreamListView.SelectedItems)
            {
                WorksapceStreamViewObject viewObject = item as WorksapceStreamViewObject;
                if (viewObject != null)
                {
                    selectedItems.Add(viewObject);
                    WorkspaceListItemDTO dto = viewObject.DTO as WorkspaceListItemDTO;
                    if (dto != null)
                    {
                        Wrapper workspace = new WorkspaceWrapper(viewObject.RepositoryURL, dto.Workspace.ItemId, dto.Workspace.Name, dto.Workspace, dto, viewObject.IsStream);
                        workspaceItems.Add(workspace);
                    }
                }
            }
            
            selectedWrapper = Selection.Create(this, selectedItems);
            wsWrapper = Selection.Create(this, workspaceItems);
        }
    }
}
