/*
 * Shows the history entries of the history view's current input in a list, plus an optional second
 * list with the intermediate states of one selected change set. LoadResults empties both lists,
 * shows the in-progress page and starts a background OperationRunner that fills the input's
 * entries; WorkerCompleted binds them only if that input is still current. Selection changes,
 * finished loads and ShowChangeSetHistory call UpdateChangeSetView, which starts a second runner
 * to fetch the change set's intermediate history and content status;
 * ComputeChangeSetHistoryCompleted turns that into rows. Each runner field holds the latest
 * operation and cancels the older one before replacing it. Context menus are rebuilt each time
 * they open, from the current input or from the change set history provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rich.rest.dto;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.client;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.scm.ui.historyview.view.inputs;
using GridViewColumn = System.Windows.Controls.GridViewColumn;
using MouseButtonEventHandler = System.Windows.Input.MouseButtonEventHandler;

namespace com.ibm.team.scm.ui.historyview.view
{
    /// <summary>
    /// Interaction logic for HistoryViewListViewPage.xaml
    /// </summary>
    public partial class HistoryViewListViewPage : UserControl
    {
        /// <summary>
        /// Owning view; the page reads the current input, selection and change set history provider
        /// from it, and sets its cursor, label and active page.
        /// </summary>
        private readonly HistoryView historyView;
        public string currentUser;
        /// <summary>
        /// Latest history load; RunLoadHistoryOperation cancels it before starting a new one.
        /// </summary>
        private OperationRunner<IHistoryInput, object> runner;
        /// <summary>
        /// Latest change set history computation; LoadChangeSetHistory cancels it before starting a
        /// new one.
        /// </summary>
        private OperationRunner<String, ChangeSetHistoryResult> computeChangeSetHistoryRunner;

        public HistoryViewListViewPage(HistoryView historyView)
        {
            this.historyView = historyView;

            InitializeComponent();

            SetCommandBindings();

            // Registered with handledEventsToo set to true, so drags of the column header grippers
            // reach Thumb_DragDelta even after the header has marked them handled.
            this.historyListView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        /// <summary>
        /// Only a drag on the merges column's header re-creates the rows through Items.Refresh.
        /// Other columns resize without a refresh.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            DependencyObject parent = thumb.TemplatedParent;
            GridViewColumnHeader gvch = parent as GridViewColumnHeader;

            if (gvch != null && gvch.Column == this.mergesColumn)
            {
                this.historyListView.Items.Refresh();
            }
        }

        /// <summary>
        /// Set by ShowChangeSetHistory. When false, selection changes and finished loads leave the
        /// change set list untouched.
        /// </summary>
        public bool IsChangeSetHistoryShown { get; set; }

        private void historyListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = (DependencyObject)e.OriginalSource;
            // Walks up the visual tree from the clicked element. Double-clicks on headers or empty
            // space have no ListViewItem ancestor and are ignored.
            for (; obj != null && !(obj is ListViewItem); obj = VisualTreeHelper.GetParent(obj)) ;
            if (obj == null)
            {
                return;
            }
            OpenSelectedItem();
        }

        private void historyListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OpenSelectedItem();
            }
        }

        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsChangeSetHistoryShown)
            {
                UpdateChangeSetView();
            }
        }

        private void OpenSelectedItem()
        {
            // check if we are displaying changesets and not something else
            if (!this.historyView.CanShowChangeSetHistory())
            {
                return;
            }
            // check if a changeset against a file was selected
            ChangeSetWrapper changeSet = this.historyView.GetSingleSelectedItem() as ChangeSetWrapper;
            // A compare opens only when the input is a file's change set history and exactly one
            // change set is selected. In every other case nothing happens.
            ChangeSetsFromFile currentInput = this.historyView.GetCurrentInput() as ChangeSetsFromFile;
            if (currentInput != null && changeSet != null)
            {
                FileItemWrapper fileItem = (FileItemWrapper)currentInput.Wrapper;
                // The handler's binding is added to the view just for this Execute call. The
                // finally block removes it even if Execute throws, so bindings do not pile up
                // across repeated opens.
                CommandBinding binding = new CompareFileWithPreviousHandler(this.historyView, fileItem, changeSet.ChangeSetId).Binding;
                this.historyView.CommandBindings.Add(binding);
                try
                {
                    binding.Command.Execute(null);
                }
                finally
                {
                    this.historyView.CommandBindings.Remove(binding);
                }
            }
        }

        private void SetCommandBindings()
        {
        }

        public void LoadResults(IHistoryInput input, bool showEmbeddedProgress)
        {
            // Both lists get empty collections before the run starts, so the previous input's rows
            // are not shown while the new one loads.
            this.historyView.Cursor = Cursors.Wait;
            this.historyView.SetActiveViewPage("com.ibm.team.scm.ui.historyview.inprogress");
            this.historyView.SetLabelContent(string.Empty);

            // set empty data source
            this.historyListView.DataContext = new ObservableCollection<HistoryViewItem>();
            this.changeSetHistoryView.DataContext = new ObservableCollection<IntermediateChangeSetStateViewItem>();

            RunLoadHistoryOperation(input, showEmbeddedProgress);
        }

        private void RunLoadHistoryOperation(IHistoryInput input, bool showEmbeddedProgress)
        {
            // With embedded progress, a status viewer on this page's dispatcher is used. Otherwise
            // a progress dialog owned by the history view is used.
            IProgressViewer viewer = showEmbeddedProgress ?
            ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(Dispatcher, ScmUIHistoryViewResources.HistoryViewListViewPage_progress_title)
                : new ProgressMonitorDialog(historyView, ScmUIHistoryViewResources.HistoryViewListViewPage_progress_title);

            if (runner != null)
            {
                runner.Cancel();
            }
            runner = new OperationRunner<IHistoryInput, object>(viewer);
            // Besides the primary viewer, progress is also reported to the view's own progress
            // viewer and to a status viewer on the view's dispatcher.
            runner.AddProgressViewer(historyView.GetProgressViewer());
            runner.AddProgressViewer(ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(historyView.Dispatcher, ScmUIHistoryViewResources.HistoryViewListViewPage_progress_title));
            runner.Run(WorkerRun, input, WorkerCompleted);
        }

        /// <summary>
        /// Runs on the runner's worker. The entries are stored on the input itself, so the result
        /// is null and WorkerCompleted reads input.HistoryEntries instead.
        /// </summary>
        private object WorkerRun(IHistoryInput arg, IProgressMonitor monitor)
        {
            arg.ComputeHistoryEntries(monitor);
            return null;
        }

        /// <summary>
        /// Shows the computed entries on the list page, titled with the input's description and
        /// the number of entries. A load that a newer one replaced shows nothing; a cancelled or
        /// failed load goes back to the initial page.
        /// </summary>
        private void WorkerCompleted(IHistoryInput input, object result, bool isCanceled, Exception error)
        {
            if (input != this.historyView.GetCurrentInput())
            {
                return;
            }
            // The wait cursor is reset only for the current input. A replaced load's completion
            // returns early and leaves the cursor to the newer load.
            this.historyView.Cursor = null;
            if (isCanceled || error != null)
            {
                this.historyView.SetActiveViewPage(HistoryViewPageRegistry.INITIAL_PAGE);
                if (error != null)
                {
                    ExceptionHandler.Handle(this.historyView, ScmUIHistoryViewResources.HistoryViewListViewPage_error_title,
                        String.Format(ScmUIHistoryViewResources.HistoryViewListViewPage_error_description, error.Message), error);
                }
                return;
            }
            // Binds the input's own collection. DiscardItems can remove rows later only if this
            // collection is an ObservableCollection.
            this.historyListView.DataContext = input.HistoryEntries;
            this.historyView.SetActiveViewPage(HistoryViewPageRegistry.LIST_VIEW_PAGE);
            this.historyView.SetLabelContent(input.HistoryEntries.Count, input.Description);
            // The toolbar is told about the new input so that its properties are evaluated again.
            this.historyView.GetToolBarPage().ToolbarProperties.NotifyInputChanged();
            // The change set list follows whatever single selection remains after the rebind.
            if (IsChangeSetHistoryShown)
            {
                UpdateChangeSetView();
            }
        }


        /// <summary>
        /// Returns null for zero or several selected rows; for example, two selected rows give
        /// null, and UpdateChangeSetView then clears the change set list.
        /// </summary>
        public Wrapper GetSingleSelectedItem()
        {
            if (historyListView.SelectedItems.Count != 1)
            {
                return null;
            }
            return ((HistoryViewItem)historyListView.SelectedItems[0]).Wrapper;
        }

        public List<Wrapper> GetSelectedItems()
        {
            var selectedItems = historyListView.SelectedItems;
            var wrappers = new List<Wrapper>(selectedItems.Count);
            foreach (HistoryViewItem item in selectedItems)
            {
                wrappers.Add(item.Wrapper);
            }
            return wrappers;
        }

        /// <summary>
        /// Copies the items into a new list, so callers such as SelectSingleRow can change
        /// selection while iterating.
        /// </summary>
        public List<HistoryViewItem> GetAllItems()
        {
            ItemCollection allItems = historyListView.Items;
            var wrappers = new List<HistoryViewItem>(allItems.Count);
            foreach (HistoryViewItem item in allItems)
            {
                wrappers.Add(item);
            }
            return wrappers;
        }

        /// <summary>
        /// Removes the given rows from the bound collection and skips rows that are not in it. If
        /// the data context is not an ObservableCollection of HistoryViewItem, nothing is removed.
        /// </summary>
        public void DiscardItems(List<HistoryViewItem> items)
        {
            ObservableCollection<HistoryViewItem> items1 = historyListView.DataContext as ObservableCollection<HistoryViewItem>;
            if (items1 != null)
                foreach (HistoryViewItem item in items)
                {
                    if (items1.Contains(item))
                    {
                        items1.Remove(item);
                    }
                }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement feElement = sender as FrameworkElement;
            if (feElement == null) return;

            ContextMenu cm = feElement.ContextMenu;
            ContributedMenuItem[] items = null;

            List<Wrapper> selection = GetSelectedItems();
            // The menu is rebuilt on every opening from the current selection. With no current
            // input, null items are passed to the helper.
            Selection reg = Selection.Create(historyView, selection);

            IHistoryInput currentInput = historyView.GetCurrentInput();
            if (currentInput != null)
            {
                items = currentInput.GetContextMenuItems(historyView, reg);
            }
            ContextMenuHelper.ContributeItemsToContextMenu(reg, items, cm);

            // The menu opens only if it ended up with items. The event is marked handled either
            // way, so an empty menu never shows.
            if (cm.HasItems)
            {
                cm.IsEnabled = true;
                cm.IsOpen = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// A null target changes nothing. Otherwise every selected row is deselected first, leaving
        /// the target as the only selected row.
        /// </summary>
        public void SelectSingleRow(HistoryViewItem toSelect)
        {
            if (toSelect == null) return;
            foreach (HistoryViewItem item in GetAllItems())
            {
                if (item.IsSelected)
                {
                    // Do not deselect if not selected
                    item.IsSelected = false;
                }
            }
            toSelect.IsSelected = true;
        }

        public void ShowChangeSetHistory(bool show)
        {
            if (show)
            {
                // Showing refreshes the change set list first, then shrinks the history list to
                // one grid row so the second row holds the change set list. Hiding makes the
                // history list span both rows again.
                UpdateChangeSetView();
                IsChangeSetHistoryShown = true;
                Grid.SetRowSpan(this.historyListView, 1);
                return;
            }
            else
            {
                Grid.SetRowSpan(this.historyListView, 2);
                IsChangeSetHistoryShown = false;
            }
        }

        public void RefreshChangeSetHistoryView()
        {
            UpdateChangeSetView();
        }

        /// <summary>
        /// Only a selected ChangeSetWrapper triggers a load. A single selection of another wrapper
        /// type leaves the change set list as it was.
        /// </summary>
        private void UpdateChangeSetView()
        {
            Wrapper _selectedItem = GetSingleSelectedItem();
            if (_selectedItem == null)
            {
                ClearChangeSetHistoryView();
            }
            else if (_selectedItem is ChangeSetWrapper)
            {
                LoadChangeSetHistory((_selectedItem as ChangeSetWrapper).ChangeSetId);
            }
        }

        private void ClearChangeSetHistoryView()
        {
            // Clears the bound collection in place. If the data context is not the expected
            // collection type, nothing is cleared.
            ObservableCollection<IntermediateChangeSetStateViewItem> items = this.changeSetHistoryView.DataContext as ObservableCollection<IntermediateChangeSetStateViewItem>;
            if (items != null)
            {
                items.Clear();
            }
        }

        private void changeSetListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void changeSetListView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Progress is shown only in a status viewer.
        /// </summary>
        private void LoadChangeSetHistory(string changeSetId)
        {
            IProgressViewer viewer = ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(Dispatcher, ScmUIHistoryViewResources.ChangeSetHistoryProgressMessage);

            if (computeChangeSetHistoryRunner != null)
            {
                computeChangeSetHistoryRunner.Cancel();
            }
            computeChangeSetHistoryRunner = new OperationRunner<string, ChangeSetHistoryResult>(viewer);
            // The lambda ignores its changeSet argument and uses the captured changeSetId, which
            // is the same value passed as the runner's input. On the worker, it first computes the
            // intermediate history and then the content status for that history, using the same
            // monitor.
            computeChangeSetHistoryRunner.Run((changeSet, monitor) =>
                {
                    ScmIntermediateHistory intermediateHistory = historyView.ChangeSetHistoryProvider.ComputeChangesetHistory(changeSetId, monitor);
                    ContentStatusDTO[] statusDtos = historyView.ChangeSetHistoryProvider.GetContentStatus(intermediateHistory, monitor);
                    return new ChangeSetHistoryResult(intermediateHistory, statusDtos);
                },
            changeSetId,
            ComputeChangeSetHistoryCompleted);
        }

        /// <summary>
        /// Lists the states of the file inside the change set; a state whose content was deleted
        /// shows who deleted it and when.
        /// </summary>
        private void ComputeChangeSetHistoryCompleted(string changeSetId, ChangeSetHistoryResult result, bool isCanceled, Exception error)
        {
            // A cancelled run returns without touching the list, so the rows of the previous
            // computation stay visible.
            if (isCanceled)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(this.historyView, ScmUIHistoryViewResources.CheckinHistory_error_title, ScmUIHistoryViewResources.CheckinHistory_error_description, error);
                return;
            }
            ObservableCollection<IntermediateChangeSetStateViewItem> items = new ObservableCollection<IntermediateChangeSetStateViewItem>();
            // A null history or null node array yields an empty list.
            ScmIntermediateChangeNode[] nodes = result.IntermediateHistory != null ? result.IntermediateHistory.Nodes : null;
            for (int i = 0; nodes != null && i < nodes.Length; i++)
            {
                IntermediateChangeSetStateViewItem item = new IntermediateChangeSetStateViewItem(nodes[i], i);
                // Finds the first non-null status whose FileItemStateId equals the node's StateId.
                // For example, nodes with state ids A and B plus statuses [null, {A, deleted}]
                // mark only row 0 as deleted. A null status array leaves every row not deleted.
                ContentStatusDTO status = result.ContentStatus == null ? null : Array.Find(result.ContentStatus, s => s != null && s.FileItemStateId == nodes[i].StateId);
                if (status != null && status.Deleted)
                {
                    item.IsContentDeleted = true;
                    item.DeletedByContributorName = status.DeletedByContributorName;
                    item.DeletedOnDateTimeStamp = status.DeletedOn;
                }
                items.Add(item);
            }
            // Replaces the data context with a new collection, so ClearChangeSetHistoryView later
            // clears this one.
            this.changeSetHistoryView.DataContext = items;
        }

        private void OnChangeSetHistoryContextMenu(object sender, ContextMenuEventArgs e)
        {
            var changeSetFrameworkElement = sender as FrameworkElement;
            if (changeSetFrameworkElement == null || this.changeSetHistoryView.SelectedItems == null)
                return;

            var changeSetContextMenu = changeSetFrameworkElement.ContextMenu;

            // get selected items
            var intermediateChangeSets = new List<IntermediateChangeSetStateViewItem>(this.changeSetHistoryView.SelectedItems.Count);
            foreach (var selectedItem in this.changeSetHistoryView.SelectedItems)
            {
                // The cast uses as, so any selected entry that is not an
                // IntermediateChangeSetStateViewItem is added as null.
                intermediateChangeSets.Add(selectedItem as IntermediateChangeSetStateViewItem);
            }

            {
                // The selection's source is the change set list, not the history view, so
                // contributions see the intermediate states.
                var selection = Selection.Create(this.changeSetHistoryView, intermediateChangeSets);
                // Without a provider, no items are contributed. The menu then opens only if it
                // already has items.
                if (historyView.ChangeSetHistoryProvider != null)
                {
                    var items = historyView.ChangeSetHistoryProvider.GetContextMenuItems(historyView, selection);
                    ContextMenuHelper.ContributeItemsToContextMenu(selection, items, changeSetContextMenu);
                }

                if (changeSetContextMenu.HasItems)
                {
                    changeSetContextMenu.IsEnabled = true;
                    changeSetContextMenu.IsOpen = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Carries both worker results, the intermediate history and its content status, to
        /// ComputeChangeSetHistoryCompleted. Either part may be null, and the completion checks
        /// both.
        /// </summary>
        private class ChangeSetHistoryResult
        {
            public ScmIntermediateHistory IntermediateHistory { get; private set; }
            public ContentStatusDTO[] ContentStatus { get; private set; }

            public ChangeSetHistoryResult(ScmIntermediateHistory intermediateHistory, ContentStatusDTO[] contentStatusDtos)
            {
                this.IntermediateHistory = intermediateHistory;
                this.ContentStatus = contentStatusDtos;
                
            }
        }
    }
}
