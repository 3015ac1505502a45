/*
 * Shows a query's work items in a sortable grid and keeps that grid in step with server data and
 * with user filtering. Show stores the viewer input and, when needed, starts resolving it on an
 * OperationRunner. A successful resolve calls UpdateColumns, whose job loads the project area's
 * attributes, and CreateRows runs another job that pages rows from the server or converts a
 * prefetched result. These jobs share the input, the runner fields and their busy flags, the cache
 * of fetched column ids and masterWorkitemList, and they post UI changes through the Dispatcher.
 * On top of the loaded rows sit a debounced text search, per-column header filters, context menus,
 * dragging rows out and in-place refresh of a row changed elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dragdrop;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.web.location;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.workitemhistory.events;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.explorer.internalimpl;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.usercontrols;
using com.ibm.team.workitem.ui.utils.editableProperties;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.workitem.ui.wrappers;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;
using WorkerThreadObservableCollection = com.ibm.team.foundation.ui.WorkerThreadObservableCollection<com.ibm.team.workitem.ui.explorer.WorkItemListViewItem>;

namespace com.ibm.team.workitem.ui.explorer.pages
{
    /// <summary>
    /// Interaction logic for WorkItemListViewPage.xaml
    /// </summary>
    public partial class WorkItemListViewPage : UserControl
    {
        #region Constants

        /// <summary>
        /// Page size for each server request in GetResult. The loop advances start by this amount,
        /// so a result of 120 rows takes requests at 0, 50 and 100.
        /// </summary>
        private const int maxResults = 50;

        /// <summary>
        /// Narrowest width in pixels a column may be dragged to. Thumb_DragDelta clamps to it
        /// before saving the width into the query view.
        /// </summary>
        private const int minColumnWidth = 20;

        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Owning explorer. It receives status label updates, supplies the current selection for
        /// the state and resolution menus, and says whether column filtering is on.
        /// </summary>
        private readonly WorkItemExplorer control;

        /// <summary>
        /// Built once in the constructor and reused. UpdateViewColumns replaces its columns rather
        /// than the view itself, so the header style set here stays in place.
        /// </summary>
        private readonly GridView workItemGridView;

        /// <summary>
        /// Set by Show and again by ResolveCompleted. Most methods read it through Input and assume
        /// it is not null.
        /// </summary>
        private WorkItemViewerInput input;

        /// <summary>
        /// True while the search panel is open after typing. It stops KeyDown from reopening the
        /// panel and refocusing the box on every letter.
        /// </summary>
        private bool isTextSearchOn;

        /// <summary>
        /// Debounce timer for the search box. Each text change restarts its 700 ms interval, so
        /// filtering runs only after typing pauses.
        /// </summary>
        private readonly DispatcherTimer delayTimer;

        /// <summary>
        /// Full, unfiltered row list from the last row load. Text search filters from this list and
        /// swaps only the result into DataContext, so each new search starts from every loaded row
        /// and not from the previous matches.
        /// </summary>
        private WorkItemListViewItems masterWorkitemList;

        /// <summary>
        /// Ids of columns whose values have already been fetched for the current rows;
        /// GetColumnIdsToBeRetrieved skips these. It is null until ClearCache or UpdateCache first
        /// runs.
        /// </summary>
        private List<string> columnsCached;

        /// <summary>
        /// After EnableFilter runs, this holds the opposite of the column filter state, so typing
        /// in the list opens search only while header filters are off.
        /// </summary>
        private bool isTextSearchEnabled = true;

        #endregion Private Fields

        #region Private Properties

        /// <summary>
        /// Active column filters, at most one per column because AddFilter replaces an existing
        /// one. ApplyMultiLevelFilter combines them with AND. The list is emptied when a row load
        /// starts with filtering enabled.
        /// </summary>
        private List<FilterData> AppliedFilters { get; set; }

        /// <summary>
        /// Replaced on each ResolveViewerInput call, so CancelExecutingQuery only reaches the most
        /// recent resolve job.
        /// </summary>
        private OperationRunner<WorkItemViewerInput, object> resolveInputRunner;

        /// <summary>
        /// Shared by the column-loading job and the state and resolution menu job, so cancelling or
        /// checking progress covers whichever of the two started last.
        /// </summary>
        private OperationRunner<WorkItemInput, object> updateColumnsRunner;

        /// <summary>
        /// Runner for the row-loading job started by CreateRows.
        /// </summary>
        private OperationRunner<WorkItemInput, object> createRowsRunner;

        /// <summary>
        /// Each of these three flags is set true on the first line of its job's run callback and
        /// cleared by CancelExecutingQuery; the resolve flag is also cleared in ResolveCompleted.
        /// IsQueryExecutionInProgress reads these flags and not the runners' IsBusy.
        /// </summary>
        private bool isResolveInputRunnerBusy;

        private bool isUpdateColumnsRunnerBusy;

        private bool isCreateRowsRunnerBusy;

        #endregion Private Properties

        #region Constructors

        /// <summary>
        /// Wires the page to its explorer. It builds the grid view, hooks row selection,
        /// double-click and header resizing, subscribes to the shared current-work and
        /// work-item-modified notifications, and creates the search debounce timer.
        /// </summary>
        public WorkItemListViewPage(WorkItemExplorer control) {
            this.control = control;

            InitializeComponent();

            SetCommandBindings();
            SetRefreshMenuItemImage();

            workItemGridView = new GridView();

            // TryFindResource returns null when the style is absent, and casting null to Style
            // gives a null style instead of throwing.
            workItemGridView.ColumnHeaderContainerStyle = (Style) TryFindResource("GridViewColumnHeaderCustomStyle");
            workItemListView.View = workItemGridView;

            workItemListView.SelectionChanged += workItemListView_SelectionChanged;
            workItemListView.AddHandler(MouseDoubleClickEvent, new MouseButtonEventHandler(workItemListView_MouseDoubleClick));
            // The true argument asks for resize drag deltas even after a header has marked them
            // handled, so Thumb_DragDelta sees every column resize.
            workItemListView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);

            // Both sources are shared instances, so this page receives their notifications for as
            // long as these subscriptions exist.
            CurrentWorkItemManager.DefaultInstance.PropertyChanged += WorkItemListViewPage_PropertyChanged;
            WorkItemEventMediator.DefaultInstance.OnWorkItemModified += WorkItemListViewPage_OnWorkItemModified;
            workItemListView.Focus();

            Button_ResetSearch.ToolTip = WorkItemUIResources.Clear_Filter_Tooltip;
            Button_CloseSearch.ToolTip = WorkItemUIResources.Remove_Filter_Tooltip;

            // Three is only the starting capacity; AddFilter allows one filter for each grid
            // column.
            AppliedFilters = new List<FilterData>(3);

            // Set up timer object for delaying search request issue
            delayTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(700) };
            delayTimer.Tick += delayTimer_Tick;
        }

        /// <summary>
        /// Builds only the XAML content. The explorer, grid view, filter list and timer stay unset,
        /// so the handlers that use them depend on the other constructor.
        /// </summary>
        public WorkItemListViewPage() {
            InitializeComponent();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Null until Show or ResolveCompleted stores an input.
        /// </summary>
        public WorkItemViewerInput Input {
            get { return this.input; }
        }

        #endregion Public Properties

        #region Event handlers

        /// <summary>
        /// Runs before the list's context menu opens. An empty list disables every top-level item.
        /// Otherwise the items are enabled and the registry adds further items for the wrappers of
        /// the selected rows.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            ListView lv = (ListView) sender;
            if (lv == null) {
                return;
            }
            if (lv.Items.Count < 1) {
                // if there is no item, disable all context menus
                EnableListViewContextMenus(lv, false);
                return;
            }
            EnableListViewContextMenus(lv, true);

            ContextMenu contextMenu = lv.ContextMenu;
            IList selectedItems = lv.SelectedItems;
            List<object> wrappers = new List<object>(selectedItems.Count);

            if (selectedItems.Count > 0) {
                // Rows without a wrapper are skipped, so the contributed selection can be shorter
                // than the selection, or empty.
                foreach (object o in selectedItems) {
                    Wrapper wrapper = ((WorkItemListViewItem) o).Wrapper;
                    if (wrapper != null) {
                        wrappers.Add(wrapper);
                    }
                }
            }
            com.ibm.team.foundation.ui.registry.ContextMenuHelper.ContributeItemsToContextMenu(com.ibm.team.foundation.ui.registry.Selection.Create(control, wrappers), contextMenu);
        }

        /// <summary>
        /// Opens the selected row in the editor on double-click.
        /// </summary>
        private void workItemListView_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // A double-click that did not land on a row container, such as on a header or on empty
            // space, is ignored even while a row is still selected.
            if (EventUtil.getSourceListViewItem<ListViewItem>(e) == null) {
                return;
            }
            WorkItemSortableListView view = workItemListView;
            if (view.SelectedItem is WorkItemListViewItem) {
                WorkItemListViewItem selectedItem = (WorkItemListViewItem) view.SelectedItem;
                OpenWorkItemInEditorBinding.OpenWorkIteminEditor(view, selectedItem);

                // Redraw rows, as the markAsUnread state is to be changed
                view.Items.Refresh();
            }
        }

        /// <summary>
        /// Enter opens the selected row and marks the key handled. A letter A–Z or a top-row digit
        /// D0–D9 opens the search panel and moves focus to the search box, but only when no search
        /// is open and text search is enabled.
        /// </summary>
        private void workItemListView_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                ListView listView = (ListView) sender;
                if (listView.SelectedItem is WorkItemListViewItem) {
                    WorkItemListViewItem selectedItem = (WorkItemListViewItem) listView.SelectedItem;
                    OpenWorkItemInEditorBinding.OpenWorkIteminEditor(listView, selectedItem);

                    // Redraw rows, as the markAsUnread state is to be changed
                    listView.Items.Refresh();
                }
                // Marked handled even when no row is selected, so Enter goes no further from this
                // list.
                e.Handled = true;
                return;
            }
            // Text search
            if (!isTextSearchOn && isTextSearchEnabled && IsAlphaNumericKey(e.Key)) {
                isTextSearchOn = true;
                this.SearchPanel.Visibility = Visibility.Visible;
                searchBox.Focus();
            }
        }

        /// <summary>
        /// Gives every column a new WorkItemDataTemplateSelector with the same property name, list
        /// view and repository. Assigning a new selector makes the column choose cell templates
        /// again, so the cells are redrawn after the selection changes.
        /// </summary>
        private void workItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            GridView gridView = (GridView) workItemListView.View;
            foreach (GridViewColumn column in gridView.Columns) {
                WorkItemDataTemplateSelector selector = (WorkItemDataTemplateSelector) column.CellTemplateSelector;
                column.CellTemplateSelector = new WorkItemDataTemplateSelector(selector.ColumnPropertyName, workItemListView, selector.Repository);

            }
        }

        /// <summary>
        /// The modified items arrive as an array in sender. For each one, a row with the same
        /// ItemId and repository URI triggers UpdateRowInfo. The break stops the scan at the first
        /// match, so each wrapper schedules at most one update.
        /// </summary>
        private void WorkItemListViewPage_OnWorkItemModified(object sender, EventArgs e) {
            WorkItemHistoryWrapper[] wrappers = sender as WorkItemHistoryWrapper[];
            foreach (WorkItemHistoryWrapper wrapper in wrappers) {
                if (workItemListView.HasItems) {
                    foreach (WorkItemListViewItem item in workItemListView.Items) {                        
                        if (item.ItemId.Equals(wrapper.ItemId) && item.ProjectArea.Parent.ConnectionInfo.RepositoryURI.Equals(wrapper.RepositoryURL)) {
                            UpdateRowInfo(wrapper);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the shared current-work state changes. Invoke waits for the UI thread to run
        /// the delegate. The delegate re-creates the cell template selectors the same way
        /// SelectionChanged does, but only while the page is loaded.
        /// </summary>
        private void WorkItemListViewPage_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            WorkItemListViewEventHandlingUIThread uiThreadLastSavedWorkItem = delegate() {
                RTCTrace.Msg(TraceLevel.Info, "In WorkItemListViewEventHandlingUIThread delegate for Work item list view refresh");
                if (IsLoaded) {
                    GridView gridView = (GridView) workItemListView.View;

                    foreach (GridViewColumn column in gridView.Columns) {
                        WorkItemDataTemplateSelector selector = (WorkItemDataTemplateSelector) column.CellTemplateSelector;
                        column.CellTemplateSelector = new WorkItemDataTemplateSelector(selector.ColumnPropertyName, workItemListView, selector.Repository);
                    }
                }
            };
            Dispatcher.Invoke(DispatcherPriority.Normal, uiThreadLastSavedWorkItem);
        }

        /// <summary>
        /// Saves a column resize. It finds the dragged header's column, takes the query view column
        /// at the same index, clamps the width to minColumnWidth and stores it as an int. Example:
        /// a drag to 12.7 truncates to 12, which is below 20, so the column is set to 20 and 20 is
        /// saved; a drag to 35.6 saves 35. GetColumnWidth reuses the saved value later.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e) {
            // In order to upsize,downsize column width, we need to get column reference by finding "original source"
            Thumb column = e.OriginalSource as Thumb;
            if (column != null) {
                GridViewColumnHeader gridViewColumnHeaderIntCon = column.TemplatedParent as GridViewColumnHeader;
                if (gridViewColumnHeaderIntCon != null) {
                    // This is the column's position in the grid, not its attribute id, so grid
                    // column order and query view column order must match for the width to land on
                    // the right column.
                    int gridViewColumn = workItemGridView.Columns.IndexOf(gridViewColumnHeaderIntCon.Column);

                    QueryView queryView = Input.View;
                    if (queryView != null) {
                        QueryViewColumn queryViewColumn = queryView.GetColumn(gridViewColumn);
                        if (queryViewColumn != null) {
                            if ((int) gridViewColumnHeaderIntCon.Column.Width < minColumnWidth) {                                
                                gridViewColumnHeaderIntCon.Column.Width = minColumnWidth;
                            }
                            queryViewColumn.Width = (int) gridViewColumnHeaderIntCon.Column.Width;
                        }
                    }
                }
            }
            // Marked handled whether or not a query column was found.
            e.Handled = true;
        }

        /// <summary>
        /// Restarts the debounce on every keystroke. Typing "abc" quickly filters once, 700 ms
        /// after the "c".
        /// </summary>
        private void OnTextChange(object sender, TextChangedEventArgs e) {
            if (!delayTimer.IsEnabled) {
                delayTimer.Start();
                return;
            }
            delayTimer.Stop();
            delayTimer.Start();
        }
        #endregion Event handlers

        /// <summary>
        /// Attaches each context menu item to its command and binds its header to the command's
        /// Text property. The single Binding uses RelativeSource Self, so it resolves against each
        /// menu item separately and can be shared by all of them.
        /// </summary>
        private void SetCommandBindings() {
            Binding commandTitle = new Binding {
                RelativeSource = RelativeSource.Self,
                Path = new PropertyPath("Command.Text")
            };

            openWorkItem.Command = WorkItemCommands.OpenWorkItem;
            openWorkItem.Header = WorkItemUIResources.Open_in_Web_UI_Menu;
            openWorkItem.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            openWorkIteminEditor.Command = WorkItemCommands.OpenWorkIteminEditor;
            openWorkIteminEditor.Header = WorkItemUIResources.OpenWorkItem_Menu;
            openWorkIteminEditor.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            copyWebURL.Command = WorkItemCommands.CopyWebURL;
            copyWebURL.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            copyIDSummary.Command = WorkItemCommands.CopyIDSummary;
            copyIDSummary.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            markAsRead.Command = WorkItemCommands.MarkAsRead;
            markAsRead.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            refresh.Command = WorkItemCommands.RefreshQuery;
            refresh.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            markAsUnread.Command = WorkItemCommands.MarkAsUnRead;
            markAsUnread.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            startCurrentWork.Command = WorkItemCommands.StartCurrentWork;
            startCurrentWork.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);

            stopCurrentWork.Command = WorkItemCommands.StopCurrentWork;
            stopCurrentWork.SetBinding(HeaderedItemsControl.HeaderProperty, commandTitle);
        }

        private void SetRefreshMenuItemImage() {
            Image image = WorkItemImagePool.GetImage("refreshquery.gif", "EnabledIcons/");
            refresh.Icon = image;
        }

        /// <summary>
        /// Appends the ids just fetched. A null argument adds nothing but still creates the cache.
        /// Repeated ids are allowed, and Contains lookups still work with them.
        /// </summary>
        private void UpdateCache(List<string> columnsRetrieved) {
            if (columnsCached == null) {
                columnsCached = new List<string>();
            }
            if (columnsRetrieved != null) {
                columnsCached.AddRange(columnsRetrieved);
            }
        }

        /// <summary>
        /// Resets both caches: the fetched column ids and the master row list. The master list is
        /// cleared in place and not replaced, so every holder of that object sees it empty.
        /// </summary>
        private void ClearCache() {
            if (columnsCached != null) {
                columnsCached.Clear();
            }
            else {
                columnsCached = new List<string>();
            }
            if (masterWorkitemList != null) {
                masterWorkitemList.Clear();
            }
        }

        /// <summary>
        /// Re-reads values for every row after rows have been changed in place.
        /// </summary>
        private void RefreshView() {
            workItemListView.Items.Refresh();
        }

        #region ContextMenu related

        /// <summary>
        /// Enables or disables every top-level MenuItem of the list's menu. When enabling with a
        /// known project area, it refills the submenus tagged with the internalState and
        /// internalResolution attributes for the explorer's current selection. Each of those
        /// submenus is then enabled only if it received entries.
        /// </summary>
        private void EnableListViewContextMenus(ListView listView, bool enable) {
            // First, enable/disable top level MenuItems
            ContextMenu cm = listView.ContextMenu;
            foreach (var item in cm.Items) {
                if (item is MenuItem) {
                    ((MenuItem) item).IsEnabled = enable;
                }
            }
            if (enable) {
                // Input is null before the first Show; in that case no attribute submenus are
                // rebuilt.
                ProjectAreaWorkingCopy projectArea = Input != null ? Input.WorkItemSource.ProjectArea : null;
                if (projectArea != null) {
                    AttributeContextMenuManager attributeContextMenuManager = new AttributeContextMenuManager(projectArea, control);

                    if (changeWorkItemAttrribute.Items != null && changeWorkItemAttrribute.Items.Count > 0) {
                        foreach (var item in changeWorkItemAttrribute.Items) {
                            MenuItem subMenu = (MenuItem) item;

                            if (subMenu.Tag is Attribute) {
                                // Found sub menu with Tag Attribute, now find out Attribute
                                Attribute attribute = (Attribute) subMenu.Tag;

                                // State & Resolution are need context based handling
                                if (attribute.Id.Equals("internalResolution")) {
                                    attributeContextMenuManager.AddResolutionSubMenuItem(control.GetSelectedItems(), subMenu);
                                    subMenu.IsEnabled = subMenu.HasItems;
                                }
                                if (attribute.Id.Equals("internalState")) {
                                    attributeContextMenuManager.AddStateSubMenuItem(control.GetSelectedItems(), subMenu);
                                    subMenu.IsEnabled = subMenu.HasItems;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion ContextMenu related

        #region Text search

        /// <summary>
        /// Button handler that clears the text and keeps the panel open.
        /// </summary>
        private void ResetSearchText(object sender, RoutedEventArgs e) {
            ResetSearchText();
        }

        /// <summary>
        /// Button handler that clears the text and hides the panel. Show and ShowPrefetchedResult
        /// also call it, passing null arguments.
        /// </summary>
        private void CloseSearchBar(object sender, RoutedEventArgs e) {
            ResetSearchText();
            this.SearchPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clears the flag so the next letter typed in the list reopens search, then empties the
        /// box and returns focus to the list.
        /// </summary>
        private void ResetSearchText() {
            isTextSearchOn = false;
            searchBox.Text = string.Empty;
            workItemListView.Focus();
        }

        /// <summary>
        /// While the input is still resolving or columns and rows are still loading, the timer
        /// re-arms instead of filtering, so the search waits for the new rows.
        /// </summary>
        private void delayTimer_Tick(object sender, EventArgs e) {
            // Stopped first so that one pause in typing causes one filter run.
            delayTimer.Stop();
            if (IsQueryExecutionInProgress()) {
                delayTimer.Start();
                return;
            }
            // Each run filters masterWorkitemList, so both narrowing and widening the text work.
            WorkItemListViewItems matchingWorkitems = GetFilteredWorkitems(masterWorkitemList, searchBox.Text);
            // Only DataContext is replaced; the master list itself is not changed.
            workItemListView.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                workItemListView.DataContext = matchingWorkitems;
            });
        }

        /// <summary>
        /// Keeps rows whose summary or description matches the wildcard text, ignoring case, in
        /// their original order. A null list gives an empty result, and rows with neither field set
        /// never match.
        /// </summary>
        private WorkItemListViewItems GetFilteredWorkitems(WorkItemListViewItems allWorkitems, string searchText) {
            WorkItemListViewItems matchingWorkitems = new WorkItemListViewItems();
            if (allWorkitems != null) {
                foreach (WorkItemListViewItem workItem in allWorkitems) {
                    RegexOptions options = RegexOptions.IgnoreCase;
                    if ((workItem.Summary != null && WildcardSearchUtil.IsMatch(workItem.Summary, searchText, options))
                        || (workItem.Description != null && WildcardSearchUtil.IsMatch(workItem.Description, searchText, options))) {
                        matchingWorkitems.Add(workItem);
                    }
                }
            }
            return matchingWorkitems;
        }

        /// <summary>
        /// Only letters and main-row digits count. Numpad digits, space and punctuation do not open
        /// the search panel.
        /// </summary>
        private bool IsAlphaNumericKey(Key key) {
            if ((key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9)) {
                return true;
            }
            return false;
        }

        #endregion Text search

        #region Show

        /// <summary>
        /// Switches the page to a new input. It cancels running jobs, binds an empty list, clears
        /// the caches and closes search. Only an unresolved input starts ResolveViewerInput; an
        /// input that is already resolved is just stored, and loading its columns is left to the
        /// public UpdateColumns.
        /// </summary>
        public void Show(WorkItemViewerInput viewerInput) {
            this.input = viewerInput;

            CancelExecutingQuery();
            // The new empty list is bound before ClearCache, so the old master list is emptied
            // after it has been unbound.
            workItemListView.DataContext = new WorkItemListViewItems();
            ClearCache();

            // For any new query input/navigation perform following
            CloseSearchBar(null, null);

            if (!viewerInput.IsResolved()) {
                ResolveViewerInput(viewerInput);
            }
        }

        /// <summary>
        /// Resets the page the same way Show does, but stores no input and starts no job.
        /// </summary>
        public void ShowPrefetchedResult(ResultSetDTO result, string name) {
            CancelExecutingQuery();
            workItemListView.DataContext = new WorkItemListViewItems();
            ClearCache();
            CloseSearchBar(null, null);
        }

        #endregion Show

        #region Operations performed on collection of work items

        /// <summary>
        /// Returns the first entry of SelectedItems, or null when nothing is selected.
        /// </summary>
        public WorkItemListViewItem GetSingleSelectedItem() {
            if (workItemListView.SelectedItems.Count > 0) {
                return (WorkItemListViewItem) workItemListView.SelectedItems[0];
            }
            return null;
        }

        /// <summary>
        /// Copies the selection into a new list on each call. The list is empty when there are no
        /// rows or no selection.
        /// </summary>
        public List<WorkItemListViewItem> GetSelectedItems() {
            List<WorkItemListViewItem> selectedWorkItems = new List<WorkItemListViewItem>();
            if (workItemListView.HasItems && workItemListView.SelectedItems != null) {
                foreach (WorkItemListViewItem workItem in workItemListView.SelectedItems) {
                    selectedWorkItems.Add(workItem);
                }
            }
            return selectedWorkItems;
        }

        /// <summary>
        /// Maps ItemId to row for every row in Items. Two rows with the same ItemId would make Add
        /// throw ArgumentException.
        /// </summary>
        public Dictionary<string, WorkItemListViewItem> GetAllItems() {
            Dictionary<string, WorkItemListViewItem> dic = new Dictionary<string, WorkItemListViewItem>();
            if (workItemListView.HasItems) {
                foreach (WorkItemListViewItem item in workItemListView.Items) {
                    dic.Add(item.ItemId, item);
                }
            }
            return dic;
        }

        #endregion Operations performed on collection of work items

        #region Cancel and check execution status

        /// <summary>
        /// Cancels each of the three runners that is busy and clears its flag, so
        /// IsQueryExecutionInProgress turns false at once. Cancelling the resolve or column job
        /// shows a cancelled label. Cancelling the row job instead reports the rows already loaded
        /// against the total, for example 100 of 240.
        /// </summary>
        public void CancelExecutingQuery() {
            if (resolveInputRunner != null && resolveInputRunner.IsBusy) {
                resolveInputRunner.Cancel();
                isResolveInputRunnerBusy = false;
                control.SetRetrievalCancelledLabelContent(input.Name);
            }
            if (updateColumnsRunner != null && updateColumnsRunner.IsBusy) {
                updateColumnsRunner.Cancel();
                isUpdateColumnsRunnerBusy = false;
                control.SetRetrievalCancelledLabelContent(input.Name);
            }
            if (createRowsRunner != null && createRowsRunner.IsBusy) {
                createRowsRunner.Cancel();
                isCreateRowsRunnerBusy = false;
                // DataContext is cast back, so it must still be a WorkItemListViewItems while rows
                // load.
                WorkItemListViewItems currentWorkitem = (WorkItemListViewItems) (workItemListView.DataContext);
                control.SetRetrievalFinishedLabelContent(currentWorkitem.Count, currentWorkitem.TotalSize, input.Name);
            }
        }

        /// <summary>
        /// Reads the busy flags instead of IsBusy, so a job counts as running from the first line
        /// of its run callback until its flag is cleared.
        /// </summary>
        public bool IsQueryExecutionInProgress() {
            if (resolveInputRunner != null && isResolveInputRunnerBusy) {
                return true;
            }
            if (updateColumnsRunner != null && isUpdateColumnsRunnerBusy) {
                return true;
            }
            if (createRowsRunner != null && isCreateRowsRunnerBusy) {
                return true;
            }
            return false;
        }

        #endregion Cancel and check execution status

        #region Resolve input

        /// <summary>
        /// Starts a resolve job with status bar progress. ResolveRun does the work and
        /// ResolveCompleted continues from there.
        /// </summary>
        private void ResolveViewerInput(WorkItemViewerInput viewerInput) {
            IProgressViewer loadingView = new VsStatusbarProgressViewer(this, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION);
            resolveInputRunner = new OperationRunner<WorkItemViewerInput, object>(loadingView);
            resolveInputRunner.Run(ResolveRun, viewerInput, ResolveCompleted);
        }

        /// <summary>
        /// Marks resolving as busy, then resolves the input under a 100-unit progress monitor. The
        /// finally block finishes the monitor even when Resolve throws.
        /// </summary>
        private object ResolveRun(WorkItemViewerInput viewerInput, IProgressMonitor monitor) {
            isResolveInputRunnerBusy = true;

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION, 100);
            try {
                viewerInput.Resolve(monitor);
            }
            finally {
                ProgressMonitorUtil.Done(monitor);
            }
            return null;
        }

        /// <summary>
        /// Runs after resolving ends. Before it checks for cancel, it sets the default view
        /// identifier, stores the input, clears the busy flag and asks WPF to re-query commands. On
        /// error, the inner exception's message (or the outer one) goes to the explorer's label. On
        /// success with OK status, it loads columns without reusing the cache.
        /// </summary>
        private void ResolveCompleted(WorkItemViewerInput viewerInput, object result, bool isCanceled, Exception error) {
            // This fixed view identifier is assigned on every completion, including cancelled and
            // failed ones.
            viewerInput.DefaultViewIdentifier = "_4EWGYGcjEdq9dPcKjjePWA";
            input = viewerInput;
            isResolveInputRunnerBusy = false;
            // Commands bound to the menu items re-check whether they can run now that resolving
            // has ended.
            CommandManager.InvalidateRequerySuggested();
            if (isCanceled) {
                return;
            }
            try {
                if (error != null) {
                    String message = error.InnerException != null ? error.InnerException.Message : error.Message;
                    control.SetLabelContent(message);
                    RTCTrace.Msg(TraceLevel.Warning, WorkItemUIResources.WorkItemExplorer_ErrorExecutingQuery);
                    RTCTrace.Msg(TraceLevel.Warning, error.Message);
                }
                else if (input == null || input.Status.Equals(Status.OK)) {
                    UpdateColumns(false);
                }
            }
            catch (Exception e) {
                // Exceptions from UpdateColumns or from the label update are logged, not rethrown.
                RTCTrace.Msg(TraceLevel.Warning, "WorkItemListViewPage::ResolveCompleted: error " + e);
            }
        }

        #endregion Resolve input

        #region Create columns

        /// <summary>
        /// Starts the column job. If the work item source is not yet resolved, it resolves first
        /// and returns. That path drops useExistingCache, because ResolveCompleted always calls
        /// back with false. The job wraps the current DataContext list, which is reused as the row
        /// list only when useExistingCache is true.
        /// </summary>
        public void UpdateColumns(bool useExistingCache) {
            if (!Input.WorkItemSource.IsResolved) {
                ResolveViewerInput(Input);
                return;
            }

            // No visible progress is shown for this step.
            IProgressViewer loadingView = new HiddenProgressViewer();
            updateColumnsRunner = new OperationRunner<WorkItemInput, object>(loadingView);
            WorkItemInput workitemInput = new WorkItemInput(useExistingCache, (WorkItemListViewItems) workItemListView.DataContext);
            updateColumnsRunner.Run(GetColumnInfo, workitemInput, AddColumns);
        }

        /// <summary>
        /// Marks columns as busy, clears the caches unless they are being reused, and posts a
        /// started label. For a project area the attribute factory does not yet know, it resolves
        /// the attributes and then fetches their values, giving each half of the 2000 units.
        /// CheckCancel after each half ends the job early when it is cancelled.
        /// </summary>
        private object GetColumnInfo(WorkItemInput workItemInput, IProgressMonitor monitor) {
            isUpdateColumnsRunnerBusy = true;

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemExplorer_FETCH_COLUMN_DETAILS, 2000);

            if (!workItemInput.UseExistingCache) {
                ClearCache();
            }

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                control.SetRetrievalStartedLabelContent(Input.Name);
            });
            try {
                ProjectAreaWorkingCopy projectArea = Input.WorkItemSource.ProjectArea;
                AttributeFactory attributeFactory = AttributeFactory.DefaultInstance;
                if (projectArea != null && !attributeFactory.IsKnownProjectArea(projectArea)) {
                    // Fetch actual attributes of the project
                    attributeFactory.Resolve(projectArea, new SubProgressMonitor(monitor, 1000));
                    ProgressMonitorUtil.CheckCancel(monitor);

                    // Fetch current values of the attributes of the project                    
                    attributeFactory.FetchValues(projectArea, new SubProgressMonitor(monitor, 1000));
                    ProgressMonitorUtil.CheckCancel(monitor);
                }
            }
            finally {
                ProgressMonitorUtil.Done(monitor);
            }
            return null; // Do not return any value to the next step
        }

        /// <summary>
        /// Rebuilds the grid from the attribute columns that the view and constraints give. When
        /// that list is null or empty, the old columns stay. It then rebuilds the change-attribute
        /// submenu and skips menu items already present.
        /// </summary>
        public void UpdateViewColumns() {
            ProjectAreaWorkingCopy projectAreaWorkingCopy = Input.WorkItemSource.ProjectArea;
            AttributeColumnManager attributeColumnManager = new AttributeColumnManager(projectAreaWorkingCopy);
            attributeColumnManager.Constraints = input.Constraints;
            List<AttributeColumn> attributeColumns = attributeColumnManager.GetAttributeColumns(input.View);
            if (attributeColumns != null && attributeColumns.Count > 0) {
                workItemGridView.Columns.Clear();
                foreach (AttributeColumn attributeColumn in attributeColumns) {
                    workItemGridView.Columns.Add(CreateGridViewColumn(attributeColumn, input.WorkItemSource.TeamRepository));
                }
            }
            workItemListView.View = workItemGridView;

            changeWorkItemAttrribute.Items.Clear();
            AttributeContextMenuManager attributeContextMenuManager = new AttributeContextMenuManager(projectAreaWorkingCopy, control);
            List<MenuItem> contextMenuItems = attributeContextMenuManager.GetMenuItems(attributeColumns);
            if (contextMenuItems != null && contextMenuItems.Count > 0) {
                foreach (MenuItem menuItem in contextMenuItems) {
                    if (!changeWorkItemAttrribute.Items.Contains(menuItem)) {
                        changeWorkItemAttrribute.Items.Add(menuItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one grid column for an attribute. An icon-only column gets a plain header. Any
        /// other column gets a DropdownWithSearchbox header whose Tag points back at the column, so
        /// SearchFilterAction can tell which column a search belongs to. The width comes from
        /// GetColumnWidth, and the attribute id also serves as the sort property.
        /// </summary>
        private GridViewColumn CreateGridViewColumn(AttributeColumn column, ITeamRepository repository) {
            GridViewColumn gridViewColumn;
            WorkItemDataTemplateSelector cellTemplateSelector = new WorkItemDataTemplateSelector(column.AttributeId, workItemListView, repository);
            WorkItemDataTemplateSelector.DataType dataType = cellTemplateSelector.GetDataType(null);

            if (dataType == WorkItemDataTemplateSelector.DataType.ICON_ONLY) {
                gridViewColumn = new GridViewColumn { Header = column.HeaderName };
            }
            else {
                DropdownWithSearchbox searchBar = new DropdownWithSearchbox(column.HeaderName, control.IsFilterEnabled, new DropdownWithSearchbox.PerformSearchActionHandler(SearchFilterAction), new DropdownWithSearchbox.ClearSearchActionHandler(ClearFilterAction));
                gridViewColumn = new GridViewColumn() { Header = searchBar.Dropdown };
                searchBar.Tag = gridViewColumn;
            }
            int columnWidth = GetColumnWidth(column);
            gridViewColumn.Width = columnWidth;
            gridViewColumn.CellTemplateSelector = new WorkItemDataTemplateSelector(column.AttributeId, workItemListView, repository);
            gridViewColumn.SetValue(SortableListView.SortPropertyNameProperty, column.AttributeId);
            return gridViewColumn;
        }

        /// <summary>
        /// Prefers the width saved in the query view for this attribute. A zero, negative or
        /// missing saved width falls back to the attribute column's default; for example, a saved 0
        /// with a default of 80 gives 80.
        /// </summary>
        private int GetColumnWidth(AttributeColumn column) {
            QueryView queryView = Input.View;
            if (queryView != null) {
                QueryViewColumn queryViewColumn = queryView.GetColumn(column.AttributeId);
                if (queryViewColumn != null && queryViewColumn.Width > 0) {
                    return queryViewColumn.Width;
                }
            }
            return column.Width;
        }

        #endregion Create columns

        #region Populate rows

        /// <summary>
        /// Starts the row job. A prefetched source converts the result it already holds, and any
        /// other source pages through the server. Both paths finish in ShowResult.
        /// </summary>
        public void CreateRows(WorkItemInput workItemInput) {
            IProgressViewer loadingView = new VsStatusbarProgressViewer(this, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION);
            createRowsRunner = new OperationRunner<WorkItemInput, object>(loadingView);
            if (input.WorkItemSource is PreFetchedResultWorkItemSource) {
                createRowsRunner.Run(ProcessPreFetchedResult, workItemInput, ShowResult);
            }
            else {
                createRowsRunner.Run(GetResult, workItemInput, ShowResult);
            }
        }

        /// <summary>
        /// Fills rows from the result held by a prefetched source, in one step with no paging.
        /// ExistingWorkItems is read once, so when the cache is not reused the same new list is
        /// both bound and filled. Existing rows are updated in place and refreshed; otherwise the
        /// converted rows are appended. The list becomes masterWorkitemList only when a view is set
        /// and a result is present.
        /// </summary>
        private object ProcessPreFetchedResult(WorkItemInput workItemInput, IProgressMonitor monitor) {
            isCreateRowsRunnerBusy = true;

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION, 2000);
            try {
                if (Input.View != null) {
                    if (control.IsFilterEnabled) {
                        // Filters from the previous load are dropped from the stored list.
                        AppliedFilters.Clear();
                    }
                    WorkItemListViewItems workItems = workItemInput.ExistingWorkItems;
                    // Reset so that the bound list reports no total until a result has been read.
                    workItems.TotalSize = 0;

                    // Bound before rows are added, so the grid shows rows as they arrive.
                    workItemListView.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                        workItemListView.DataContext = workItems;
                    });

                    ProjectAreaWorkingCopy projectArea = Input.WorkItemSource.ProjectArea;
                    PreFetchedResultWorkItemSource preFetchedResultWorkItemSource = input.WorkItemSource as PreFetchedResultWorkItemSource;
                    ResultSetDTO resultSetDTO = preFetchedResultWorkItemSource.Result;
                    // With no result, the job returns with the empty list bound and
                    // masterWorkitemList unchanged.
                    if (resultSetDTO == null) {
                        return null;
                    }
                    workItems.TotalSize = resultSetDTO.TotalCount;

                    if (workItemInput.UseExistingCache) {
                        foreach (WorkItemListViewItem workItem in workItems) {
                            WorkItemListViewDataProvider.UpdateWorkItem(workItem, resultSetDTO, projectArea, new SubProgressMonitor(monitor, 1000));
                        }
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) RefreshView);
                    }
                    else {
                        List<WorkItemListViewItem> fetchedWorkItems = WorkItemListViewDataProvider.GetWorkItems(resultSetDTO, projectArea, new SubProgressMonitor(monitor, 1000));
                        foreach (WorkItemListViewItem item in fetchedWorkItems) {
                            workItems.Add(item);
                        }
                    }

                    ProgressMonitorUtil.CheckCancel(monitor);
                    ProgressMonitorUtil.CheckCancel(monitor);

                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                        control.SetRetrievalInProgressLabelContent(workItems.Count, workItems.TotalSize, Input.Name);
                    });
                    masterWorkitemList = workItems;
                }
                return null;
            }
            finally {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        /// <summary>
        /// Pages rows from the server. Only column ids that are not yet cached are requested; when
        /// none remain, no request is made and the bound list stays as ExistingWorkItems gave it.
        /// Each page is converted and then either merged into the existing rows or posted to the UI
        /// thread for adding. The cache records the columns and the label shows progress.
        /// </summary>
        private object GetResult(WorkItemInput workItemInput, IProgressMonitor monitor) {
            isCreateRowsRunnerBusy = true;

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION, 2000);

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                control.SetRetrievalStartedLabelContent(Input.Name);
            });

            try {
                if (Input.View != null) {
                    if (control.IsFilterEnabled) {
                        AppliedFilters.Clear();
                    }
                    WorkItemRetrievalStrategy retrievalStrategy = Input.WorkItemSource.RetrievalStrategy;
                    // Computed once before paging, so every page asks for the same columns.
                    List<string> columnIds = GetColumnIdsToBeRetrieved();
                    ProgressMonitorUtil.CheckCancel(monitor);

                    WorkItemListViewItems workItems = workItemInput.ExistingWorkItems;
                    workItems.TotalSize = 0;

                    workItemListView.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                        workItemListView.DataContext = workItems;
                    });

                    if (columnIds != null && columnIds.Count > 0) {
                        // Only fetch work items when new colum ids are retrieved
                        int start = 0;
                        int limit;
                        QueryClient workItemClient = QueryClient.DefaultInstance;
                        ProjectAreaWorkingCopy projectAreaWorkingCopy = Input.WorkItemSource.ProjectArea;
                        ResultSetDTO resultSetDTO;
                        do {
                            // There are four request shapes: with parameter values or without
                            // them, and in each case by saved query item id when the definition is
                            // a QueryDTO with an item id, otherwise by the expression's
                            // conditions. Only the parameterised expression request also passes
                            // the view id.
                            if (retrievalStrategy.ParameterValueExpression != null) {
                                QueryDTO savedQuery = Input.WorkItemSource.Definition as QueryDTO;
                                if (savedQuery != null && !String.IsNullOrEmpty(savedQuery.ItemId)) {
                                    String queryItemId = ((QueryDTO) (Input.WorkItemSource.Definition)).ItemId;
                                    resultSetDTO = workItemClient.PostGetResultSetByQueryItemId(start, maxResults,
                                                              queryItemId, projectAreaWorkingCopy, columnIds.ToArray(),
                                                              retrievalStrategy.SortColumns.ToArray(),
                                                              retrievalStrategy.SortDirections.ToArray(),
                                                              retrievalStrategy.ParameterValueExpression,
                                                              new SubProgressMonitor(monitor, 1));
                                }
                                else {
                                    resultSetDTO = workItemClient.PostGetResultSetByJsonExpression(start, maxResults,
                                                              Input.View.Id, retrievalStrategy.Expression.GetConditions(),
                                                              retrievalStrategy.ParameterValueExpression,
                                                              projectAreaWorkingCopy, columnIds.ToArray(),
                                                              retrievalStrategy.SortColumns.ToArray(),
                                                              retrievalStrategy.SortDirections.ToArray(), new SubProgressMonitor(monitor, 1));

                                }
                            }
                            else {
                                QueryDTO savedQuery = Input.WorkItemSource.Definition as QueryDTO;
                                if (savedQuery != null && !String.IsNullOrEmpty(savedQuery.ItemId)) {
                                    String queryItemId = ((QueryDTO) (Input.WorkItemSource.Definition)).ItemId;
                                    resultSetDTO = workItemClient.PostGetResultSetByQueryItemId(start, maxResults,
                                                              queryItemId, projectAreaWorkingCopy, columnIds.ToArray(),
                                                              retrievalStrategy.SortColumns.ToArray(),
                                                              retrievalStrategy.SortDirections.ToArray(), null,
                                                              new SubProgressMonitor(monitor, 1));
                                }
                                else {
                                    resultSetDTO = workItemClient.PostGetResultSetByJsonExpression(start, maxResults,
                                                              retrievalStrategy.Expression.GetConditions(),
                                                              projectAreaWorkingCopy, columnIds.ToArray(),
                                                              retrievalStrategy.SortColumns.ToArray(),
                                                              retrievalStrategy.SortDirections.ToArray(), new SubProgressMonitor(monitor, 1));
                                }
                            }

                            ProgressMonitorUtil.CheckCancel(monitor);
                            // Example: TotalCount 120 and Limit 1000 give requests at start 0, 50
                            // and 100. After the third request start is 150, which is not below
                            // 120, so paging stops. With a Limit of 100, paging stops after two
                            // requests whatever the total.
                            start += maxResults;
                            limit = resultSetDTO.Limit;
                            workItems.TotalSize = resultSetDTO.TotalCount;
                            // When the total is above zero and below the limit, about 1000 units
                            // are spread over the result. A total of 120 gives 1000/120 = 8: 7
                            // units are reported here and 8 go to converting the page. Otherwise
                            // each page gets one unit.
                            int workDone = 1;
                            if (workItems.TotalSize > 0 && workItems.TotalSize < limit) {
                                workDone = 1000 / workItems.TotalSize;
                                monitor.Worked(workDone - 1);
                            }

                            if (workItemInput.UseExistingCache) {
                                foreach (WorkItemListViewItem workItem in workItems) {
                                    WorkItemListViewDataProvider.UpdateWorkItem(workItem, resultSetDTO, projectAreaWorkingCopy, new SubProgressMonitor(monitor, workDone));
                                }
                                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) RefreshView);
                            }
                            else {
                                List<WorkItemListViewItem> fetchedWorkItems = WorkItemListViewDataProvider.GetWorkItems(resultSetDTO, projectAreaWorkingCopy, new SubProgressMonitor(monitor, workDone));
                                AddItemsHelper addUIHelper = new AddItemsHelper(workItems, fetchedWorkItems);
                                // Added through the Dispatcher so the bound collection changes on
                                // the UI thread. The helper carries the list and the page into a
                                // plain ThreadStart.
                                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) addUIHelper.AddItems);
                            }
                            // Runs after every page, so a later load that reuses the cache
                            // requests only columns not fetched before.
                            UpdateCache(columnIds);
                            ProgressMonitorUtil.CheckCancel(monitor);
                            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                                control.SetRetrievalInProgressLabelContent(workItems.Count, workItems.TotalSize, Input.Name);
                            });
                        } while (start < limit && start < workItems.TotalSize);
                    }
                    // After paging, this list becomes the source for text search.
                    masterWorkitemList = workItems;
                }

                return null;
            }
            finally {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        #endregion Populate rows

        #region Create Context menus

        /// <summary>
        /// Loads state, resolution and action values for the project area on a non-blocking job. It
        /// reuses updateColumnsRunner, so cancellation and progress checks cover it.
        /// DisplayStateResolutionContextMenusInfos runs when the job ends.
        /// </summary>
        private void RetrieveAndDisplayStateResolutionContextMenus(WorkItemInput workItemInput) {
            IProgressViewer loadingView = new VsStatusbarProgressViewer(this, WorkItemUIResources.WorkItemExplorer_FETCH_COLUMN_DETAILS);
            updateColumnsRunner = new OperationRunner<WorkItemInput, object>(loadingView);
            updateColumnsRunner.IsBlocking = false;
            updateColumnsRunner.Run(RetrieveStateResolutionContextMenusInfos, workItemInput, DisplayStateResolutionContextMenusInfos);
        }

        /// <summary>
        /// Marks the column runner busy. It posts a started label and fetches the values only when
        /// the attribute factory has none yet for this project area.
        /// </summary>
        private object RetrieveStateResolutionContextMenusInfos(WorkItemInput workItemInput, IProgressMonitor monitor) {
            isUpdateColumnsRunnerBusy = true;

            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemExplorer_FETCH_COLUMN_DETAILS, 2000);
            try {
                ProjectAreaWorkingCopy projectArea = Input.WorkItemSource.ProjectArea;
                AttributeFactory attributeFactory = AttributeFactory.DefaultInstance;
                if (projectArea != null && !attributeFactory.HasStateValuesretrievedforProjectArea(projectArea)) {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart) delegate {
                        control.SetRetrievalStartedLabelContent(Input.Name);
                    });
                    ProgressMonitorUtil.CheckCancel(monitor);

                    PresentationPropertiesMap.FetchStateResolutionAndActionValues(projectArea, new SubProgressMonitor(monitor, 4000));
                }
            }
            finally {
                ProgressMonitorUtil.Done(monitor);
            }
            return null; // Do not return any value to the next step
        }

        #endregion Create Context menus

        #region Work with Dynamic Columns

        /// <summary>
        /// Returns the strategy's own column list, with id, summary, modified, owner and
        /// workItemType appended when they are absent. The list is not copied, so the appended ids
        /// stay in the strategy; the Contains checks stop later calls from adding them twice.
        /// </summary>
        private List<string> GetAllColumnIds() {
            WorkItemRetrievalStrategy retrievalStrategy = Input.WorkItemSource.RetrievalStrategy;
            List<string> columnIds = retrievalStrategy.ColumnIdentifiers;
            if (!retrievalStrategy.ColumnIdentifiers.Contains("id")) {
                columnIds.Add("id");
            }
            if (!retrievalStrategy.ColumnIdentifiers.Contains("summary")) {
                columnIds.Add("summary");
            }
            if (!retrievalStrategy.ColumnIdentifiers.Contains("modified")) {
                columnIds.Add("modified");
            }
            if (!retrievalStrategy.ColumnIdentifiers.Contains("owner")) {
                columnIds.Add("owner");
            }
            if (!retrievalStrategy.ColumnIdentifiers.Contains("workItemType")) {
                columnIds.Add("workItemType");
            }
            return columnIds;
        }

        /// <summary>
        /// returns attribute columns for which details need to be fetched.
        /// </summary>
        private List<string> GetColumnIdsToBeRetrieved() {
            // Example: with id and summary cached and the strategy listing id, summary and
            // priority, the result is priority, modified, owner and workItemType.
            List<string> columnIdsToBeRetrieved = new List<string>();
            List<string> columnIds = GetAllColumnIds();
            if (columnIds.Count > 0) {
                foreach (string columnId in columnIds) {
                    if (!IsColumnDetailsCached(columnId)) {
                        columnIdsToBeRetrieved.Add(columnId);
                    }
                }
            }
            return columnIdsToBeRetrieved;
        }

        /// <summary>
        /// Needs columnsCached to have been created by ClearCache or UpdateCache; Show calls
        /// ClearCache.
        /// </summary>
        private bool IsColumnDetailsCached(String columnId) {
            return columnsCached.Contains(columnId);
        }

        #endregion Work with Dynamic Columns

        #region Update workitems retrieved

        /// <summary>
        /// Refreshes one row after an outside change, on its own runner. That runner is not stored
        /// in a field, so CancelExecutingQuery and IsQueryExecutionInProgress do not see it.
        /// </summary>
        private void UpdateRowInfo(WorkItemHistoryWrapper workItemInput) {
            IProgressViewer loadingView = new VsStatusbarProgressViewer(this, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION);
            OperationRunner<WorkItemHistoryWrapper, object> updateWorkItem = new OperationRunner<WorkItemHistoryWrapper, object>(loadingView);
            updateWorkItem.Run(GetworkitemByItemId, workItemInput, UpdateWorkItemViewItem);

        }

        /// <summary>
        /// Redraws the rows once the refetch ends, whatever the outcome.
        /// </summary>
        private void UpdateWorkItemViewItem(WorkItemHistoryWrapper wiWrapper, object result, bool iscanceled, Exception exception) {
            RefreshView();
        }

        /// <summary>
        /// Finds the row again by ItemId and repository URI, fetches the work item from the server
        /// and copies each returned attribute into the row. Only the first matching row is updated,
        /// and no match means no request is made.
        /// </summary>
        private object GetworkitemByItemId(WorkItemHistoryWrapper wiWrapper, IProgressMonitor monitor) {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION, 2000);
            try {
                foreach (WorkItemListViewItem workItem in workItemListView.Items) {
                    if (workItem.ItemId.Equals(wiWrapper.ItemId) && workItem.ProjectArea.Parent.ConnectionInfo.RepositoryURI.Equals(wiWrapper.RepositoryURL)) {
                        ProgressMonitorUtil.CheckCancel(monitor);
                        ProjectAreaWorkingCopy projectArea = Input.WorkItemSource.ProjectArea;
                        WorkItemDTO wiDTO = WorkItemClient.DefaultInstance.GetWorkItem(wiWrapper.WorkItemItemID, projectArea.Parent, true, false, false, false, new SubProgressMonitor(monitor, 1));
                        foreach (AttributeEntry attributeEntry in wiDTO.Attributes) {
                            WorkItemListViewDataProvider.UpdateWorkItem(workItem, attributeEntry.Key, attributeEntry.Value, workItemListView);
                        }
                        ProgressMonitorUtil.CheckCancel(monitor);
                        break;
                    }
                }
                return null;
            }
            finally {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        #endregion Update workitems retrieved

        #region Filter

        /// <summary>
        /// Turns the column header dropdowns on or off. Turning them off first clears every applied
        /// filter. In both cases text search is switched to the opposite state, so typing in the
        /// list and header filters are not offered together.
        /// </summary>
        public void EnableFilter(bool enable) {
            if (workItemGridView != null && workItemGridView.Columns != null) {
                if (!enable) {
                    ClearAllFilters();
                }
                DisableTextSearch(enable);
                foreach (GridViewColumn column in workItemGridView.Columns) {
                    var headerObject = column.Header;
                    if (headerObject is DropdownWithHeader) {
                        DropdownWithHeader searchBar = headerObject as DropdownWithHeader;
                        searchBar.ShowDropDown(enable);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the argument equals isTextSearchEnabled. True while search is on turns
        /// search off, clears the text and hides the panel. False while search is off turns it back
        /// on. Any other pair changes nothing.
        /// </summary>
        private void DisableTextSearch(bool disable) {
            bool bothEqual = !(disable ^ isTextSearchEnabled);
            if (bothEqual) {
                if (disable) {
                    isTextSearchEnabled = false;
                    ResetSearchText();
                    this.SearchPanel.Visibility = Visibility.Collapsed;
                }
                else {
                    // Enabling the text search                    
                    isTextSearchEnabled = true;
                }
            }
        }

        private WorkerThreadObservableCollection GetFetchedWorkitems() {
            return masterWorkitemList;
        }

        /// <summary>
        /// Reads a row's value for a filterable column by reflection: the selector's property name
        /// is mapped to a property path, and that property is read from the row. A column without a
        /// DropdownWithHeader header, a null row or an unknown property gives null, which
        /// ApplyMultiLevelFilter treats as a match.
        /// </summary>
        public object ObtainValueInCell(WorkItemListViewItem gridRow, GridViewColumn gridColumn) {
            WorkItemDataTemplateSelector wiSelector = (WorkItemDataTemplateSelector) gridColumn.CellTemplateSelector;

            string property = WorkItemDataTemplateSelector.GetPropertyPath(gridRow, wiSelector.ColumnPropertyName);

            // check if column has a dropdown header
            DropdownWithHeader dropDownCntrl = null;
            if (gridColumn.Header is DropdownWithHeader) {
                dropDownCntrl = gridColumn.Header as DropdownWithHeader;
            }

            if (gridRow != null && dropDownCntrl != null) {
                // Need to get PropertyInfo instance the for property of interest
                // through reflection    
                Type classType = gridRow.GetType();
                System.Reflection.PropertyInfo propInfo = classType.GetProperty(property);
                if (propInfo != null) {
                    return propInfo.GetValue(gridRow, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Called by a column's search box. The Tag set in CreateGridViewColumn leads back to the
        /// column, and the search text becomes that column's filter.
        /// </summary>
        private void SearchFilterAction(object sender, EventArgs e, string searchText) {
            if (sender is DropdownWithSearchbox) {
                DropdownWithSearchbox pod = sender as DropdownWithSearchbox;
                GridViewColumn column = pod.Tag as GridViewColumn;
                if (column != null) {
                    AddFilter(new FilterData(column, searchText));
                }
            }
        }

        private void ClearFilterAction(object sender, EventArgs e) {
        }

        /// <summary>
        /// Builds a predicate that keeps a row only if every applied filter matches its cell.
        /// Strings are used as they are, ints as their digits, time stamps by formatted time and
        /// literals by display name; any other type becomes empty text. A null cell skips that
        /// filter. With filters on two columns, a row is hidden if either cell fails its pattern.
        /// </summary>
        private void ApplyMultiLevelFilter() {
            Predicate<object> predicate = delegate (object target) {
                if (target is WorkItemListViewItem) {
                    WorkItemListViewItem gridRow = target as WorkItemListViewItem;
                    foreach (FilterData filter in AppliedFilters) {
                        GridViewColumn gridColumn = filter.Column;
                        object value = ObtainValueInCell(gridRow, gridColumn);
                        if (value != null) {
                            string cellValue = string.Empty;
                            if (value is string) {
                                cellValue = value as string;
                            }
                            else if (value is int) {
                                cellValue = value.ToString();
                            }
                            else if (value is TimeStamp) {
                                cellValue = ((TimeStamp) value).FormattedTime;
                            }
                            else if (value is Literal) {
                                cellValue = ((Literal) value).DisplayName;
                            }

                            if (filter.IsTextSearchFilter && !String.IsNullOrEmpty(filter.FilterText)) {
                                if (!WildcardSearchUtil.IsMatch(cellValue, filter.FilterText, RegexOptions.IgnoreCase)) {
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            };
            workItemListView.Filter(predicate);
        }

        /// <summary>
        /// Clears the search box in each applied filter's header; only headers whose dropdown
        /// control is a SearchBoxFilter are cleared.
        /// </summary>
        public void ClearAllFilters() {
            if (workItemGridView != null && workItemGridView.Columns != null && AppliedFilters != null) {
                foreach (FilterData filter in AppliedFilters) {
                    GridViewColumn column = filter.Column;
                    if (column.Header is DropdownWithHeader) {
                        DropdownWithHeader dropdown = column.Header as DropdownWithHeader;
                        Control dropdownControl = dropdown.DropDownMenuControl;
                        if (dropdownControl is SearchBoxFilter) {
                            ((SearchBoxFilter) dropdownControl).ClearSearch(null, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any filter on the same column, adds the new filter only if its text is not
        /// empty, then reapplies all filters. Example: Summary "a" followed by Summary "" leaves no
        /// Summary filter, so the rows hidden by it come back.
        /// </summary>
        private void AddFilter(FilterData filter) {
            FilterData existingFilter = FindFilter(filter.Column);
            if (existingFilter != null) {
                AppliedFilters.Remove(existingFilter);
            }
            if (!String.IsNullOrEmpty(filter.FilterText)) {
                AppliedFilters.Add(filter);
            }
            ApplyMultiLevelFilter();
        }

        private void RemoveFilter(FilterData filter) {
            AppliedFilters.Remove(filter);
        }

        /// <summary>
        /// Compares column objects by reference, so a rebuilt column never matches a filter made
        /// for the old one.
        /// </summary>
        private FilterData FindFilter(GridViewColumn column) {
            foreach (FilterData filter in AppliedFilters) {
                if (column.Equals(filter.Column)) {
                    return filter;
                }
            }
            return null;
        }

        #endregion Filter

        #region Drag and Drop

        /// <summary>
        /// Starts a copy drag when the left button is held over the text or border of a row. The
        /// data object carries a custom format for drop targets in the application, HTML and RTF
        /// links built from the id and summary text, and the web URL as plain text.
        /// </summary>
        private void workItemListView_PreviewMouseMove(object sender, MouseEventArgs e) {
            ListBox listBox = sender as ListBox;
            if (listBox != null && e != null && e.LeftButton == MouseButtonState.Pressed) {
                object itemAtMousePos = DragDropUtils.GetObjectAtMousePosition(listBox, e.GetPosition(listBox));
                if (itemAtMousePos is WorkItemListViewItem && (e.OriginalSource is TextBlock || e.OriginalSource is Border)) {
                    WorkItemListViewItem wi = itemAtMousePos as WorkItemListViewItem;
                    ResourceLocation resourceLocation = WorkItemWebUrl.GetViewWorkItemWebUrl(wi.Id.ToString(), wi.ProjectArea.Parent);
                    string id = wi.Id.ToString();
                    string summary = wi.Summary;
                    // The try covers building the data and the whole drag, so any failure is
                    // logged and does not escape the mouse move handler.
                    try {
                        string text = String.Format(WorkItemUIResources.WorkItemCopyIdSummaryText, summary, id);
                        RTCDragObject dragObj = new WorkItemDragObject(wi.ItemId, wi.Wrapper.RepositoryURL, summary, wi.Id)
                                                     {
                                                         //In order for DropViewer to recognize DragEvent, the source object needs to be associated with projectAreaInfo
                                                         ProjectAreaItemId = wi.ProjectArea.DTO.ItemId
                                                     };

                        // Create various types of Clipboard data.
                        string html = ClipboardUtils.StringToHtmlObjectConverter(text, resourceLocation.WebURL.ToString());
                        string rtf = ClipboardUtils.StringToRtfObjectConverter(text, resourceLocation.WebURL.ToString());

                        DataObject dataObj = new DataObject();
                        dataObj.SetData("RTCDragDataFormat", dragObj);
                        dataObj.SetData(DataFormats.Html, html);
                        dataObj.SetData(DataFormats.Text, resourceLocation.WebURL);
                        // RTF is offered only when the converter returned text.
                        if (!String.IsNullOrEmpty(rtf)) {
                            dataObj.SetData(DataFormats.Rtf, rtf);
                        }
                        e.Handled = true;
                        // DoDragDrop blocks until the drop completes or is cancelled.
                        DragDrop.DoDragDrop(listBox, dataObj, DragDropEffects.Copy);
                    }
                    catch (Exception e1) {
                        RTCTrace.Msg(TraceLevel.Warning, "Error responding to DropEvent :workItemListView_PreviewMouseLeftButtonDown " + e1.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards drag continuation checks to the shared drag-drop service.
        /// </summary>
        private void workItemListView_PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCQueryContinueDragEvent(sender, e);
        }

        /// <summary>
        /// Forwards drag feedback to the shared drag-drop service.
        /// </summary>
        private void workItemListView_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e) {
            DragDropServiceUtil.DefaultInstance.RaiseOnRTCGiveFeedbackDragEvent(sender, e);
        }
        #endregion Drag and Drop

        /// <summary>
        /// Puts keyboard focus on the selected row's container so arrow keys continue from that
        /// row. It falls back to the list itself when nothing is selected, when no container has
        /// been generated for the row, or when an error occurs.
        /// </summary>
        private void FocusListView(object sender, MouseEventArgs e) {
            if (workItemListView == null) {
                return; // Might trigger this event before control is loaded
            }
            try {
                int index = workItemListView.SelectedIndex;
                if (index >= 0) {
                    ListBoxItem container = workItemListView.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
                    if (container != null) {
                        container.Focus();
                        return;
                    }
                }
            }
            catch (Exception ex) {
                RTCTrace.Msg(TraceLevel.Warning, ex.Message);
            }
            workItemListView.Focus();
        }

        #region Utility classes

        /// <summary>
        /// Carries the cache choice and the current row list into the column and row jobs.
        /// </summary>
        public class WorkItemInput {
            private readonly bool useExistingCache;

            private readonly WorkItemListViewItems existingItems;

            public WorkItemInput(bool useExistingCache, WorkItemListViewItems existingItems) {
                this.useExistingCache = useExistingCache;
                this.existingItems = existingItems;
            }

            /// <summary>
            /// gets whether to use existing cache entry, or replace existing cache entry
            /// </summary>
            public bool UseExistingCache {
                get {
                    return useExistingCache;
                }
            }

            /// <summary>
            /// Returns the stored list only when the cache is reused. Otherwise every read creates
            /// a new empty list, so a caller must read it once and keep the result.
            /// </summary>
            public WorkItemListViewItems ExistingWorkItems {
                get {
                    return useExistingCache ? existingItems : new WorkItemListViewItems();
                }
            }
        }

        /// <summary>
        /// One column's filter. FilterText is set only for a text filter with a string value;
        /// otherwise it stays null and AddFilter drops the filter.
        /// </summary>
        private class FilterData {
            public GridViewColumn Column { get; private set; }

            public string FilterText { get; private set; }

            public object FilterValue { get; private set; }

            public bool IsTextSearchFilter { get; private set; }

            public FilterData(GridViewColumn column, object filterValue)
                : this(column, filterValue, true) {
            }

            public FilterData(GridViewColumn column, object filterValue, bool isTextSearchFilter) {
                Column = column;
                FilterValue = filterValue;
                IsTextSearchFilter = isTextSearchFilter;
                if (isTextSearchFilter && filterValue != null && filterValue is String) {
                    FilterText = filterValue as String;
                }
            }
        }

        /// <summary>
        /// Holds a target list and a page of rows, so adding the rows can be posted to the
        /// Dispatcher as a ThreadStart.
        /// </summary>
        public class AddItemsHelper {
            public WorkItemListViewItems WorkItems { get; private set; }

            public List<WorkItemListViewItem> Items { get; private set; }

            public AddItemsHelper(WorkItemListViewItems workItems, List<WorkItemListViewItem> items) {
                WorkItems = workItems;
                Items = items;
            }

            public void AddItems() {
                foreach (WorkItemListViewItem item in Items) {
                    WorkItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Parameterless delegate type that lets an anonymous method be passed to
        /// Dispatcher.Invoke, which needs a concrete delegate type.
        /// </summary>
        public delegate void WorkItemListViewEventHandlingUIThread();

        #endregion Utility classes
    }
}
