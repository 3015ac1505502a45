namespace com.ibm.team.workitem.ui.explorer.quicksearch
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.process.client.internalimpl;
    using com.ibm.team.process.common;
    using com.ibm.team.process.common.events;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.client.util;
    using com.ibm.team.workitem.common.expression;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.ui.wrappers;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.ui.bindings;
    using com.ibm.team.workitem.ui.workitemhistory.events;
    using com.ibm.team.workitem.ui.editors.utils;
    using com.ibm.team.workitem.ui.web.internalimpl;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.ui.projectareaselection;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.repository.common;
    using Expression = com.ibm.team.workitem.common.expression.Expression;

    public partial class QuickSearch
    {
        /// <summary>
        /// Project area selection and state filter for the search; both feed the tooltip, the query
        /// name and the query expression.
        /// </summary>
        private readonly QuickSearchProjectAreaMenu projectAreaMenu;
        private readonly QueryFilterSelectionMenu filterMenu;
        private TextBlock workItemNotFoundText;
        /// <summary>
        /// Written by FindWorkItemByID on the operation runner's work thread and read afterwards by
        /// ShowWorkItemByID in its completion callback. Each search by id overwrites it, so only
        /// the latest lookup is shown.
        /// </summary>
        private WorkItemDTO workItem = null;
        /// <summary>
        /// Only assigned when the found work item carries a project area attribute. Nothing resets
        /// it to null, so a lookup that finds no project area leaves the value from an earlier
        /// search in place.
        /// </summary>
        private ProjectAreaWorkingCopy projectAreaOfFoundWorkItem = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public QuickSearch()
        {
            InitializeComponent();
            this.projectAreaMenu = new QuickSearchProjectAreaMenu(this);
            this.filterMenu = new QueryFilterSelectionMenu();

            // Must run after InitializeComponent so the named XAML elements exist, and before
            // UpdateControlDetails, which may call UpdateConnectionLabel and hide the not found
            // label created here.
            CreateControls();
            UpdateControlDetails();
            UpdateToolTip();

            // All four connection and login events share one handler, which marshals to the UI
            // thread because these events may be raised off it.
            ProcessEventMediator.DefaultInstance.ProjectAreasConnected += this.HandleProjectAreaEvent;
            ProcessEventMediator.DefaultInstance.ProjectAreaDisconnected += this.HandleProjectAreaEvent;
            ProcessEventMediator.DefaultInstance.ProjectAreasLoggedIn += this.HandleProjectAreaEvent;
            ProcessEventMediator.DefaultInstance.ProjectAreaLoggedOut += this.HandleProjectAreaEvent;
        }

        public delegate void ProjectAreaEventHandlingUIThread();

        /// <summary>
        /// Configure remaining control details.
        /// </summary>
        private void UpdateControlDetails()
        {
            // A non-null Tag marks that the gray initial prompt is still showing. The first
            // GotFocus clears it and sets Tag to null.
            this.quickSearchTextBox.Tag = true;
            this.quickSearchTextBox.GotFocus += this.quickSearchTextBox_GotFocus;
            this.quickSearchTextBox.KeyDown += this.quickSearchTextBox_KeyDown;
            // With no repository the box is switched to the disabled "not connected" state at
            // startup.
            if (this.projectAreaMenu.GetTeamRepository() == null)
            {
                UpdateConnectionLabel();
            }

            this.quickSearchMenu.Click += this.quickSearchMenu_Click;
            this.quickSearchMenu.ItemContainerGenerator.StatusChanged += this.ItemContainerGenerator_StatusChanged;
            this.quickSearchMenu.SubmenuOpened += this.quickSearchMenu_SubmenuOpened;
        }

        /// <summary>
        /// Create MenuItems
        /// </summary>
        private void CreateMenuItems()
        {
            // The menu is rebuilt from scratch on every project area change, so existing items are
            // dropped first to avoid duplicates.
            this.quickSearchMenu.Items.Clear();

            // project area selection menu items
            var projAreaItems = this.projectAreaMenu.GetWorkItemMenuWrappers();
            if (projAreaItems != null && projAreaItems.Count > 0)
            {
                foreach (WorkItemMenuWrapper item in projAreaItems)
                {
                    this.quickSearchMenu.Items.Add(item);
                }

                // The separator is added only when project area items exist, so the menu never
                // starts with a lone separator.
                this.quickSearchMenu.Items.Add(new System.Windows.Controls.Separator());
            }

            // filter selection menu items
            var filterItems = this.filterMenu.GetWorkItemMenuWrappers();
            if (filterItems != null && filterItems.Count > 0)
            {
                foreach (WorkItemMenuWrapper item in filterItems)
                {
                    this.quickSearchMenu.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Create UI controls
        /// </summary>
        private void CreateControls()
        {
            // create menuitems
            CreateMenuItems();

            // set up not found label
            this.workItemNotFoundText = new TextBlock
                                            {
                                                Foreground = Brushes.Red,
                                                HorizontalAlignment = HorizontalAlignment.Left,
                                                VerticalAlignment = VerticalAlignment.Center,
                                                Margin = new Thickness(5, 0, 0, 0),
                                                Text = WorkItemUIResources.QuickSearch_NOT_FOUND_MESSAGE
                                            };
        }

        /// <summary>
        /// Update control tooltip
        /// </summary>
        private void UpdateToolTip()
        {
            ITeamRepository repo = this.projectAreaMenu.GetTeamRepository();
            // The tooltip names both the state filter and the project area. If either is missing,
            // or there is no repository, both controls show the not connected message.
            if (this.filterMenu.GetState() != null && repo != null)
            {
                ProjectAreaWorkingCopy projectArea = this.projectAreaMenu.GetProjectArea();
                if (projectArea != null)
                {
                    string projectAreaName = projectArea.DTO.Name;
                    string tooltip = string.Format(WorkItemUIResources.QuickSearch_TOOLTIP_FORMAT, this.filterMenu.GetState().Name, projectAreaName);

                    this.quickSearchMenu.ToolTip = tooltip;
                    this.quickSearchTextBox.ToolTip = tooltip;
                }
                else
                {
                    this.quickSearchMenu.ToolTip = WorkItemUIResources.QuickSearch_NOT_CONNECTED_MESSAGE;
                    this.quickSearchTextBox.ToolTip = WorkItemUIResources.QuickSearch_NOT_CONNECTED_MESSAGE;
                }
            }
            else
            {
                this.quickSearchMenu.ToolTip = WorkItemUIResources.QuickSearch_NOT_CONNECTED_MESSAGE;
                this.quickSearchTextBox.ToolTip = WorkItemUIResources.QuickSearch_NOT_CONNECTED_MESSAGE;
            }
        }

        /// <summary>
        /// Update control based on connection state
        /// </summary>
        private void UpdateConnectionLabel()
        {
            HideNotFoundLabel();
            // This only switches when the enabled state disagrees with whether a project area
            // exists. Calling it repeatedly therefore does not wipe text the user has typed while
            // connected.
            if (this.quickSearchTextBox.IsEnabled && this.projectAreaMenu.GetProjectArea() == null)
            {
                //Disable submit, show "Not connected"
                this.quickSearchTextBox.Text = WorkItemUIResources.QuickSearch_NOT_CONNECTED_MESSAGE;
                this.quickSearchTextBox.IsEnabled = false;
            }
            else if (!this.quickSearchTextBox.IsEnabled && this.projectAreaMenu.GetProjectArea() != null)
            {
                //Enable submit, clear Not connected
                this.quickSearchTextBox.Text = string.Empty;
                this.quickSearchTextBox.IsEnabled = true;
            }
        }

        /// <summary>
        /// Show/hide not found label
        /// </summary>
        /// <param name="hasResults">true if find worked</param>
        private void UpdateNotFoundStatus(bool hasResults)
        {
            if (hasResults)
            {
                HideNotFoundLabel();
            }
            else
            {
                ShowNotFoundLabel();
            }
        }

        /// <summary>
        /// Remove not found label
        /// </summary>
        private void HideNotFoundLabel()
        {
            // Removing a child that is not in the grid does nothing, so this can be called whether
            // or not the label is showing.
            this.quickSearchGrid.Children.Remove(this.workItemNotFoundText);
        }

        /// <summary>
        /// Show not found label
        /// </summary>
        private void ShowNotFoundLabel()
        {
            // The label sits in the third, Auto-width column to the right of the text box. Each
            // call adds it again without checking whether it is already a child.
            this.quickSearchGrid.Children.Add(this.workItemNotFoundText);
            Grid.SetColumn(this.workItemNotFoundText, 2);
        }

        /// <summary>
        /// Helper to update the icon on all menu items.  There is a WPF bug
        /// that does not correctly update some menu icons if you add icons when
        /// there is no menu item for it.
        /// </summary>
        private void UpdateIcon()
        {
            // Containers exist only after generation has finished. Before that, ContainerFromItem
            // returns null, so this check waits until the icons can actually be applied.
            if (this.quickSearchMenu.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (object item in this.quickSearchMenu.Items)
                {
                    // Separators and other non-wrapper items have no icon and are skipped.
                    if (item is WorkItemMenuWrapper)
                    {
                        var wrapper = (WorkItemMenuWrapper)item;
                        var menuItem = (MenuItem)this.quickSearchMenu.ItemContainerGenerator.ContainerFromItem(wrapper);
                        if (menuItem != null)
                        {
                            menuItem.Icon = wrapper.Icon;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determine what kind of search we need to do.
        /// </summary>
        private void ExecuteQuery()
        {
            // block empty query
            string text = this.quickSearchTextBox.Text.Trim();
            // Whitespace-only input is trimmed to empty and ignored.
            if (string.IsNullOrEmpty(text))
            {
                // nothing to find
                return;
            }

            ITeamRepository repo = this.projectAreaMenu.GetTeamRepository();
            if (repo == null)
            {
                // unable to query
                return;
            }

            // determine how to query for what was typed
            int id;
            // Input that parses as an int is treated as a work item id. Anything else, including
            // numbers too large for int, becomes a full-text search. For example, "1234" opens
            // item 1234, while "fix 1234" runs a text query.
            if (int.TryParse(text, out id))
            {
                HandleWorkItemById(text);
            }
            else
            {
                HandleWorkItemByText(text);
            }
        }

        /// <summary>
        /// Query on enter click.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void quickSearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            HideNotFoundLabel();
            if (e.Key == Key.Return)
            {
                ExecuteQuery();
            }
        }

        /// <summary>
        /// Clear prompt message when receiving focus.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arg</param>
        private void quickSearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.quickSearchTextBox.Tag != null)
            {
                // first time focus, clear the initial prompt text and change color to normal
                this.quickSearchTextBox.Text = string.Empty;
                this.quickSearchTextBox.Foreground = Brushes.Black;
                this.quickSearchTextBox.Tag = null;
            }
            else
            {
                // select all on focus
                this.quickSearchTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Run the clicked menu item's handler and update the tooltip.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void quickSearchMenu_Click(object sender, RoutedEventArgs e)
        {
            // The click routes up from whichever nested item was clicked. OriginalSource is that
            // item, and its Header holds the wrapper bound to it.
            var menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Header is WorkItemMenuWrapper)
            {
                var wrapper = (WorkItemMenuWrapper)menuItem.Header;
                wrapper.MenuClickedEventHandler(sender, e);
            }

            // The selection may have changed the project area or state, so the tooltip is rebuilt
            // after every click.
            UpdateToolTip();
        }

        /// <summary>
        /// Show icons before submenu is displayed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void quickSearchMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            UpdateIcon();
        }

        /// <summary>
        /// Show icon after submenu is displayed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            UpdateIcon();
        }

        /// <summary>
        /// Handle event notification of project area changes
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void HandleProjectAreaEvent(object sender, ProjectAreaOperationEventArgs e)
        {
            ProjectAreaEventHandlingUIThread task = delegate
            {
                this.CreateMenuItems(); // refresh the menu items to update the project area label
                this.projectAreaMenu.UpdateConnectionStatus(); // update the menu icons

                UpdateToolTip();
            };

            // Invoke is synchronous, so the raising thread blocks until the menu and tooltip are
            // updated.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, task);
        }

        /// <summary>
        /// Open a work item given its id
        /// </summary>
        /// <param name="workItemId">work item id</param>
        private void HandleWorkItemById(string workItemId)
        {
            IProgressViewer progressViewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.QuickSearch_SEARCHING_WORK_ITEMS);
            var operationRunner = new OperationRunner<string, object>(progressViewer);
            // FindWorkItemByID runs under the status bar progress viewer, then ShowWorkItemByID
            // receives its outcome, including cancel and error.
            operationRunner.Run(this.FindWorkItemByID, workItemId, this.ShowWorkItemByID);
        }

        /// <summary>
        /// Find the work item by id.
        /// </summary>
        /// <param name="workItemId">work item id</param>
        /// <param name="monitor">progress viewer</param>
        /// <returns>null</returns>
        private object FindWorkItemByID(string workItemId, IProgressMonitor monitor)
        {
            // There are 200 work units in total: 100 for fetching the item and 100 for resolving
            // its project area.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.QuickSearch_SEARCHING_WORK_ITEMS, 200);
            try
            {
                var client = WorkItemClient.DefaultInstance;
                var repo = this.projectAreaMenu.GetTeamRepository();
                this.workItem = client.GetWorkItemById(workItemId, repo, true, null, null, null, new SubProgressMonitor(monitor, 100));

                // A cancel between the two remote calls stops the work before the project area
                // lookup.
                ProgressMonitorUtil.CheckCancel(monitor);

                if (this.workItem != null)
                {
                    var projectAreaItemId = FindProjectAreaItemId(this.workItem);
                    if (projectAreaItemId != null)
                        this.projectAreaOfFoundWorkItem = ProcessClient.GetInstance().GetProjectAreaByUUID(repo, projectAreaItemId, new SubProgressMonitor(monitor, 100));
                }

                ProgressMonitorUtil.CheckCancel(monitor);
            }
            finally
            {
                // Done runs even on error or cancel, so the status bar progress always ends.
                ProgressMonitorUtil.Done(monitor);
            }

            return null;
        }

        /// <summary>
        /// Find ItemId of the project area that contains this work item
        /// </summary>
        /// <returns>ItemId of the project area. Null if not found</returns>
        private static String FindProjectAreaItemId(WorkItemDTO workItemDTO)
        {
            if (workItemDTO.Attributes != null && workItemDTO.Attributes.Length > 0)
            {
                foreach (AttributeEntry entry in workItemDTO.Attributes)
                {
                    // Returns the id from the first "projectArea" attribute. The value is cast
                    // directly to UIItemDTO, so a value of another type throws.
                    if (entry.Key.Equals("projectArea"))
                    {
                        return ((UIItemDTO)entry.Value).Id;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Open the work on in the editor.
        /// </summary>
        /// <param name="workItemId">work item id</param>
        /// <param name="returnVal">null</param>
        /// <param name="isCanceled">user cancel flag</param>
        /// <param name="error">exception if DTO retrieval fails</param>
        private void ShowWorkItemByID(string workItemId, object returnVal, bool isCanceled, Exception error)
        {
            // On cancel nothing is shown, not even the not found label.
            if (isCanceled)
            {
                // no result was returned
                return;
            }

            // popup error window if anything goes wrong
            if (error != null)
            {
                // The inner exception's message is preferred when present, because it usually
                // carries the specific cause.
                string errorMessage = error.InnerException != null ? error.InnerException.Message : error.Message;
                MessageDetails details = new MessageDetails(errorMessage);
                MessageDialog.Error(WorkItemUIResources.QuickSearch_SEARCH_BY_ID_OR_TEXT_TOOLTIP, details);
                RTCTrace.Msg(TraceLevel.Warning, WorkItemUIResources.QuickSearch_ERROR_SEARCHING_WORK_ITEMS);
                RTCTrace.Msg(TraceLevel.Warning, error.Message);
                return;
            }

            // both web and eclipse client use the dojo style of accessing work items so
            // we mimic the web client code here.
            try
            {
                if (this.workItem != null)
                {
                    // mark the work item read to stay in sync with RTC web client
                    if (this.projectAreaMenu.GetTeamRepository() != null)
                    {
                        // The repository is fetched again here because the connection may have
                        // dropped while the search ran in the background.
                        MarkReadBinding.MarkRead(this.workItem, this.projectAreaMenu.GetTeamRepository().ConnectionInfo.RepositoryURI);
                    }

                    // open in editor
                    if (this.projectAreaMenu.GetTeamRepository() != null)
                    {
                        // workItemId was already confirmed as an int by ExecuteQuery, so
                        // Int32.Parse cannot fail here.
                        WorkItemHistoryWrapper history = new WorkItemHistoryWrapper(this.projectAreaMenu.GetTeamRepository().ConnectionInfo.RepositoryURI, this.workItem.ItemId, GetWorkItemSummary(this.workItem), Int32.Parse(workItemId), this.projectAreaMenu.GetTeamRepository());
                        // The history entry is raised only when the project area is known. The
                        // editor still opens without it.
                        if (null != this.projectAreaOfFoundWorkItem)
                        {
                            history.ProjectAreaItemId = this.projectAreaOfFoundWorkItem.DTO.ItemId;
                            history.ProjectArea = this.projectAreaOfFoundWorkItem;

                            WorkItemEventMediator.DefaultInstance.RaiseOnAddtoWorkItemHistoryEvent(history, new EventArgs());
                        }

                        WorkItemEditorProviderUtil.OpenWorkIteminEditor(this, history);
                    }
                }
                else
                {
                    UpdateNotFoundStatus(false);
                }
            }
            catch (Exception e)
            {
                // Failures while opening are only traced, with no dialog shown to the user.
                RTCTrace.Msg(TraceLevel.Warning, "QuickSearch::ShowWorkItemByID: error " + e);
            }
        }

        /// <summary>
        /// Alternative show work item in webUI
        /// </summary>
        /// <param name="workItemId">work item id</param>
        /// <param name="projectArea">work item project area</param>
        private void ShowWorkItemInWebUI(string workItemId, ProjectAreaWorkingCopy projectArea)
        {
            var location = WorkItemWebUrl.GetViewWorkItemWebUrl(workItemId, this.projectAreaMenu.GetTeamRepository());
            VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(location, projectArea);
        }

        /// <summary>
        /// Open a work item given its description
        /// </summary>
        /// <param name="text">work item description</param>
        private void HandleWorkItemByText(string text)
        {
            Expression textExpression = QueryUtils.CreateFullTextExpression(text);

            // include state in query
            Expression stateExpression = QueryUtils.CreateStateExpression(this.filterMenu.GetState().IncludeResolved);

            // append project area if present
            Expression projectAreaExpression = QueryUtils.CreateProjectAreaExpression(this.projectAreaMenu.GetProjectArea());

            // create query name
            string queryName = string.Format(WorkItemUIResources.QuickSearch_QUERY_NAME_FORMAT, this.filterMenu.GetState().Name, text);

            ShowExpression(textExpression, stateExpression, projectAreaExpression, queryName);
        }
       
        /// <summary>
        /// open the work item view using the given expression.
        /// </summary>
        /// <param name="expression">query text to match</param>
        /// <param name="stateExpression">state filter</param>
        /// <param name="projectAreaExpression">project area filter</param>
        /// <param name="queryName">query name to display in the view</param>
        private void ShowExpression(Expression expression, Expression stateExpression, Expression projectAreaExpression, string queryName)
        {
            Expression fullExpression;
            // This combines whichever filters are present. With both, the result is And(state,
            // project area). With one, that filter is used alone. With neither, it stays null.
            if (stateExpression != null)
            {
                if (projectAreaExpression != null)
                {
                    var statements = new System.Collections.Generic.List<Expression> { stateExpression, projectAreaExpression };
                    fullExpression = new Term(Operator.And, statements);
                }
                else
                {
                    fullExpression = stateExpression;
                }
            }
            else
            {
                fullExpression = projectAreaExpression;
            }

            // The text match is always ANDed with the filters when any filter exists. Otherwise
            // the text expression is used alone.
            if (fullExpression != null)
            {
                var statements = new System.Collections.Generic.List<Expression> { expression, fullExpression };
                fullExpression = new Term(Operator.And, statements);
            }
            else
            {
                fullExpression = expression;
            }

            // This requires that we have scored results for the full text expression search
            // This is always the behavior for the work item web UI search so that is why we hardcoded it here.
            var syntheticSortCriteria = new SortCriteria("score", false);
            var sortCriteria = new System.Collections.Generic.List<SortCriteria> { syntheticSortCriteria };

            var statement = new Statement(fullExpression, new SelectClause(), sortCriteria);
            var uiProvider = (IWorkItemUIProvider)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SWorkItemUIProvider));
            // If the package service is unavailable, the query is silently not shown.
            if (uiProvider != null) {
                uiProvider.ShowExpression(this.projectAreaMenu.GetTeamRepository(), statement, queryName);
            }
        }
        
        /// <summary>
        /// Getting WorkItemDTO Summary 
        /// </summary>
        /// <param name="workItemDTO">WorkItemDTO</param>
        /// <returns>Summary attribute value</returns>
        private static String GetWorkItemSummary(WorkItemDTO workItemDTO)
        {
            if (workItemDTO.Attributes != null && workItemDTO.Attributes.Length > 0)
            {
                foreach (AttributeEntry entry in workItemDTO.Attributes)
                {
                    if (entry.Key.Equals("summary"))
                    {
                        // Returns the first "summary" attribute cast to ContentDTO. Returns null
                        // when there is no such attribute.
                        return ((ContentDTO)entry.Value).Content;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Getting WorkItemType for the WorkItemDTO.
        /// </summary>
        private WorkItemType GetWorkItemType(WorkItemDTO workItemDTO)
        {
            // The type can only be built with the found item's project area, so without it this
            // returns null.
            if (workItemDTO.Attributes != null && workItemDTO.Attributes.Length > 0 && this.projectAreaOfFoundWorkItem != null)
            {
                foreach (AttributeEntry entry in workItemDTO.Attributes)
                {
                    if (entry.Key.Equals("workItemType"))
                    {
                        var workItemTypeDTO = (UIItemDTO)entry.Value;
                        var workItemTypeImageLocation = ImageLocationFetcher.GetImageLocation(workItemTypeDTO.IconUrl, this.projectAreaOfFoundWorkItem.Parent,null);
                        return new WorkItemType(workItemTypeDTO.Id,
                            workItemTypeDTO.Label,
                            workItemTypeImageLocation, this.projectAreaOfFoundWorkItem);
                    }
                }
            }
            return null;
        }

        private class QuickSearchProjectAreaMenu : ProjectAreaSelectionMenu
        {
            private readonly QuickSearch quickSearch;
            public QuickSearchProjectAreaMenu(QuickSearch quickSearch)
                : base(false)
            {
                this.quickSearch = quickSearch;
            }

            public override void UpdateConnectionStatus()
            {
                // Base status is refreshed first, then the text box is enabled or disabled to
                // match the current project area.
                base.UpdateConnectionStatus();
                this.quickSearch.UpdateConnectionLabel();
            }

            protected override void projectAreas_DefaultProjectAreaChanged(ProjectAreaWorkingCopy before, ProjectAreaWorkingCopy after)
            {
                // Menu items are rebuilt so the label shows the new default project area.
                this.quickSearch.CreateMenuItems();
                UpdateConnectionStatus();
            }
        }
    }
}
