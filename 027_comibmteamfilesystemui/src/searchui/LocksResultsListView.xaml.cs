/*
 * Shows lock search results in a list view and keeps them in step with unlock events. LoadResults
 * gives the list a new empty collection and, for the Locks input only, runs Compute in the
 * background through OperationRunner. WorkerCompleted then fills the collection, or returns the
 * search view to its initial page on cancel or error. The unlock handler, subscribed in the
 * constructor and removed in Dispose, deletes rows whose repository, file, component and stream
 * match an unlocked resource. Context menus are built from the wrappers of the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.searchdata;
using com.ibm.team.filesystem.ui.uiutil;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.search;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.search.ui;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using System.Linq;
using com.ibm.team.scm.common.events;
using com.ibm.team.foundation.common;


namespace com.ibm.team.filesystem.ui.searchui
{
    /// <summary>
    /// Interaction logic for LocksResultsListView.xaml
    /// </summary>
    public partial class LocksResultsListView : SearchResultUserControl
    {
        /// <summary>
        /// LoadResults runs a search only when the input's Description equals this value.
        /// </summary>
        public static string ID = "Locks";
        /// <summary>
        /// The lowest width, in device-independent units, that a column can be dragged down to.
        /// </summary>
        private const double MIN_WIDTH = 25;
        private readonly SearchView searchView;

        public LocksResultsListView(SearchView searchView)
        {
            InitializeComponent();
            this.searchView = searchView;
            // A static mediator holds this handler until Dispose removes it.
            ScmEventMediator.DefaultInstance.ResourceUnlocked += new EventHandler<ResourceUnlockEventArgs>(HandleResourceUnlockEvent);
            // The last argument true makes the handler also run for drag events that have already
            // been marked handled.
            locksListView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        private void HandleResourceUnlockEvent(object sender, ResourceUnlockEventArgs resourcesUnlocked)
        {
            //Should only handle events when a resource is unlocked
            if (locksListView.DataContext != null && resourcesUnlocked != null && resourcesUnlocked.ResourceList != null && resourcesUnlocked.ResourceList.Count > 0)
            {
                // Events raised on a thread other than this control's dispatcher thread are
                // ignored.
                if (!CheckAccess()) 
                    return;
                //Add all the content unlocked to a list
                List<string> idStrings = new List<string>(resourcesUnlocked.ResourceList.Count);
                foreach (ResourceUnlockEventArgs.ResourceData data in resourcesUnlocked.ResourceList)
                {
                    // The key is the four values joined with no separator; each row's key is built
                    // in the same order from its wrapper so the two can be compared.
                    idStrings.Add(String.Format("{0}{1}{2}{3}", new Object[] { data.RepositoryURL, data.ItemId, data.ComponentId, data.StreamId }));
                }
                //Get the items in the list and delete the items that match the unlocked items
                ObservableCollection<LocksViewObject> lockObjects = locksListView.DataContext as ObservableCollection<LocksViewObject>;
                if (lockObjects != null)
                {
                    // Matching rows are gathered first and removed after the loop, because
                    // changing an ObservableCollection while enumerating it throws.
                    List<LocksViewObject> lockObjectsToRemove = new List<LocksViewObject>(resourcesUnlocked.ResourceList.Count);
                    foreach (LocksViewObject viewObject in lockObjects)
                    {
                        string idString = String.Format("{0}{1}{2}{3}", new Object[] { viewObject.Wrapper.RepositoryURL, viewObject.Wrapper.FileItemId,viewObject.Wrapper.ComponentItemId,viewObject.Wrapper.StreamItemId });
                        if (idStrings.Contains(idString))
                        {
                            lockObjectsToRemove.Add(viewObject);
                        }
                    }
                    foreach (LocksViewObject viewObject in lockObjectsToRemove)
                    {
                        lockObjects.Remove(viewObject);
                    }
                }
            }
        }

        /// <summary>
        /// A fresh collection replaces any earlier results before the fetch starts. The wait cursor
        /// is reset either in the else branch or when the worker completes.
        /// </summary>
        public override void LoadResults(ISearchInput input)
        {
            this.searchView.Cursor = Cursors.Wait;
            locksListView.DataContext = new ObservableCollection<LocksViewObject>();
            if (input.Description.Equals(ID))
            {
                this.FetchAndLoadResults(input);
            }
            else
            {
                this.searchView.Cursor = null;
            }
        }

        public override void Dispose()
        {
            // A new delegate to the same method and instance compares equal, so this removes the
            // constructor's subscription.
            ScmEventMediator.DefaultInstance.ResourceUnlocked -= new EventHandler<ResourceUnlockEventArgs>(HandleResourceUnlockEvent);
            this.locksListView.DataContext = null;
            base.Dispose();
        }

        private void FetchAndLoadResults(ISearchInput input)
        {
            // The dialog shows progress while WorkerRun executes; the runner then calls
            // WorkerCompleted with the outcome.
            IProgressViewer progressMonitorDialog = new ProgressMonitorDialog(searchView, LocksResultsListView.ID);
            OperationRunner<ISearchInput, object> runner = new OperationRunner<ISearchInput, object>(progressMonitorDialog);
            runner.Run(this.WorkerRun, input, this.WorkerCompleted);

        }

        /// <summary>
        /// The results stay in the input's SearchEntries, so the return value is not used.
        /// </summary>
        private object WorkerRun(ISearchInput arg, IProgressMonitor monitor)
        {
            arg.Compute(monitor);
            return null;
        }

        /// <summary>
        /// Cancel and error both return the view to its initial page; otherwise rows are copied in,
        /// and the cursor is always restored.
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
                    ExceptionHandler.Handle(FilesystemUIResources.LocksHeader, FilesystemUIResources.FindLocksFailed, error);
                    searchView.SetInitialPage();
                    return;
                }

                searchView.SetLabelContent(FilesystemUIResources.LocksHeader);
                var resultCollection =
                  this.locksListView.DataContext as ObservableCollection<LocksViewObject>;

                // Rows are copied only when the list still holds a collection and is accessed from
                // its own thread.
                if (resultCollection != null && this.locksListView.CheckAccess())
                {
                    resultCollection.Clear();
                    if (input.SearchEntries.Count > 0)
                    {
                        foreach (var value in input.SearchEntries)
                            resultCollection.Add(value as LocksViewObject);
                        // Selects the first row so that a selection exists straight after loading.
                        locksListView.SetValue(Selector.SelectedIndexProperty, 0);
                    }
                    else
                    {
                        // With zero entries, the initial page is shown with the no-locks-found
                        // message.
                        searchView.SetInitialPage(FilesystemUIResources.FindLocks_NoLocksFound);
                    }
                }
            }
            finally
            {
                searchView.Cursor = null;
            }
        }

        /// <summary>
        /// Called for every thumb drag inside the list; a column header's width is raised back to
        /// MIN_WIDTH when it falls below it, e.g. 10 becomes 25.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            if (thumb != null)
            {
                GridViewColumnHeader gvch = thumb.TemplatedParent as GridViewColumnHeader;
                if (gvch != null && gvch.Column.ActualWidth < MIN_WIDTH)
                {
                    gvch.Column.Width = MIN_WIDTH;
                }
            }
            // Marked handled for every drag, whether or not the source was a column header thumb.
            e.Handled = true;
        }

        /// <summary>
        /// Contributions are looked up from the selected rows' lock wrappers, while the menu items
        /// are contributed with the row objects as their selection.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement el = sender as FrameworkElement;
            if (el == null) return;

            ContextMenu contextMenu = el.ContextMenu;

            Selection selectedWrapper = null;
            Selection lockWrapper = null;
            GetWrappers(out selectedWrapper, out lockWrapper);

            ContributedMenuItem[] contributedItems = ContextMenuHelper.GetContextMenuItemContributions(lockWrapper);
            ContextMenuHelper.ContributeItemsToContextMenu(selectedWrapper, contributedItems, contextMenu);
        }

        /// <summary>
        /// With nothing selected, both outputs stay null. Rows whose Wrapper is null appear in the
        /// row selection but not in the wrapper selection.
        /// </summary>
        private void GetWrappers(out Selection selectedWrapper, out Selection lockWrapper)
        {
            selectedWrapper = null;
            lockWrapper = null;
            if (locksListView.SelectedItems.Count <= 0)
                return;
            List<LockWrapper> lockWrapperList = new List<LockWrapper>(locksListView.SelectedItems.Count);
            List<LocksViewObject> locksViewObjectList = new List<LocksViewObject>(locksListView.SelectedItems.Count);
            foreach (Object item in locksListView.SelectedItems)
            {
                LocksViewObject viewObj = item as LocksViewObject;
                if (viewObj != null)
                {
                    locksViewObjectList.Add(viewObj);
                    if (viewObj.Wrapper != null)
                        lockWrapperList.Add(viewObj.Wrapper);
                }
            }
            selectedWrapper = Selection.Create(this, locksViewObjectList);
            lockWrapper = Selection.Create(this, lockWrapperList);
        }
    }
}
