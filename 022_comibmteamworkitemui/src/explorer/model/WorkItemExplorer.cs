/*
 * A WPF control that docks a tool bar, a one-line status text and a status bar around a content
 * area, and switches that area from an initial page to the result list page. Each Show method
 * wraps its arguments in a work item source and passes it to the private Show. That method records
 * the source as the current input and hands the same object to the list page. Loading, cancelling,
 * filtering and column layout are passed on to the list page. The Set...LabelContent methods only
 * format resource strings into the status text, so whoever drives a retrieval reports its progress
 * there. Each page gets the explorer in its constructor, so it can call back into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer.internalimpl;
using com.ibm.team.workitem.ui.explorer.pages;
using com.ibm.team.workitem.ui.resources;
using Expression = com.ibm.team.workitem.common.expression.Expression;

namespace com.ibm.team.workitem.ui.explorer
{
    /// <summary>
    /// The content of the work item tool window: the tool bar, a status line, the result list of
    /// the query shown (or the initial page before any query ran) and the status bar with the
    /// current work item and the quick search.
    /// </summary>
    public class WorkItemExplorer : UserControl
    {
        private readonly WorkItemToolBarPage toolBarPage;
        private readonly WorkItemInitialPage initialPage;
        private readonly WorkItemStatusBarPage statusBarPage;
        /// <summary>
        /// Ellipsis trimming keeps a long message such as an error text on the single status line
        /// instead of wrapping it.
        /// </summary>
        private readonly TextBlock statusLabel = new TextBlock { Margin = new Thickness(4, 2, 4, 2), TextTrimming = TextTrimming.CharacterEllipsis };
        /// <summary>
        /// Holds either the initial page or the result list page; the Show path is the only place
        /// that switches it to the list.
        /// </summary>
        private readonly ContentControl content = new ContentControl();
        /// <summary>
        /// Null until the first Show call; IsResultListActive and GetCurrentInput depend on that.
        /// </summary>
        private WorkItemViewerInput currentInput;

        /// <summary>The result list page.</summary>
        public readonly WorkItemListViewPage workItemListViewPage;

        /// <summary>The host is the Windows Forms host the explorer sits in, when there is one.</summary>
        public WorkItemExplorer(ElementHost host)
        {
            Host = host;
            // Each page receives this explorer before the panel exists, so a page must not expect
            // to be in the visual tree during its constructor.
            toolBarPage = new WorkItemToolBarPage(this);
            initialPage = new WorkItemInitialPage(this);
            workItemListViewPage = new WorkItemListViewPage(this);
            statusBarPage = new WorkItemStatusBarPage(this);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(toolBarPage, Dock.Top);
            // Both the tool bar and the status label dock to the top, so the order they are added
            // in puts the tool bar above the label.
            DockPanel.SetDock(statusLabel, Dock.Top);
            DockPanel.SetDock(statusBarPage, Dock.Bottom);
            panel.Children.Add(toolBarPage);
            panel.Children.Add(statusLabel);
            panel.Children.Add(statusBarPage);
            // Added last and given no dock, so the DockPanel, which fills with its last child by
            // default, gives it all the remaining space.
            panel.Children.Add(content);
            content.Content = initialPage;
            Content = panel;
        }

        /// <summary>
        /// Null when the explorer is not inside a Windows Forms host.
        /// </summary>
        public ElementHost Host { get; private set; }

        /// <summary>The tool window the explorer is shown in.</summary>
        public ToolWindowPane ParentToolWindowPane { get; set; }

        /// <summary>Whether the shown query stays here (a new query then opens another window).</summary>
        public bool IsPinOptionSetTrue { get; set; }

        /// <summary>
        /// Changed only through EnableFilters, which keeps it in step with the list page.
        /// </summary>
        public bool IsFilterEnabled { get; private set; }

        public WorkItemToolBarPage GetToolBarPage()
        {
            return toolBarPage;
        }

        /// <summary>The query shown, or null before the first one.</summary>
        public WorkItemViewerInput GetCurrentInput()
        {
            return currentInput;
        }

        public List<WorkItemListViewItem> GetSelectedItems()
        {
            // Selected entries that are not WorkItemListViewItem are dropped; an empty selection
            // gives an empty new list, never null.
            return workItemListViewPage.workItemListView.SelectedItems.OfType<WorkItemListViewItem>().ToList();
        }

        public bool IsResultListActive()
        {
            // True once any Show call has run, because Show sets both the input and the list page
            // together.
            return content.Content == workItemListViewPage && currentInput != null;
        }

        public void CancelLoad()
        {
            workItemListViewPage.CancelExecutingQuery();
        }

        public bool IsLoadingQueryResults()
        {
            return workItemListViewPage.IsQueryExecutionInProgress();
        }

        public void EnableFilters(bool enable)
        {
            IsFilterEnabled = enable;
            workItemListViewPage.EnableFilter(enable);
        }

        public void RefreshListView()
        {
            // Redraws the current items from what the list already holds; no query is run again.
            workItemListViewPage.workItemListView.Items.Refresh();
        }

        /// <summary>Lays out the columns of the view again; with the cache, the rows are kept.</summary>
        public void UpdateView(bool useExistingCache)
        {
            // AttributeContextMenuManager passes false after a bulk edit, so the changed values
            // are read again.
            workItemListViewPage.UpdateColumns(useExistingCache);
        }

        public void SetLabelContent(string message)
        {
            statusLabel.Text = message;
        }

        public void SetRetrievalStartedLabelContent(string name)
        {
            SetLabelContent(String.Format(WorkItemUIResources.AbstractWorkItemExplorer_RETRIEVING, name));
        }

        public void SetRetrievalInProgressLabelContent(int count, int totalSize, string name)
        {
            // A total of 0 or less means the size is unknown: 50 rows of 200 uses the known
            // format, 50 rows of 0 shows only the 50.
            SetLabelContent(totalSize > 0
                ? String.Format(WorkItemUIResources.AbstractWorkItemExplorer_RETRIEVED_KNOWN_FORMAT, name, count, totalSize)
                : String.Format(WorkItemUIResources.AbstractWorkItemExplorer_RETRIEVED_UNKNOWN_FORMAT, name, count));
        }

        public void SetRetrievalFinishedLabelContent(int count, int totalSize, string name)
        {
            // Zero and one are checked first, so the total is ignored for them; 100 of 250 shows
            // as partial, 5 of 5 as found many.
            if (count == 0)
            {
                SetLabelContent(String.Format(WorkItemUIResources.AbstractWorkItemExplorer_FOUND_NONE, name));
            }
            else if (count == 1)
            {
                SetLabelContent(String.Format(WorkItemUIResources.AbstractWorkItemExplorer_FOUND_ONE, name));
            }
            else if (totalSize > count)
            {
                SetLabelContent(String.Format(WorkItemUIResources.AbstractWorkItemExplorer_SHOWING_KNOWN_FORMAT, name, count, totalSize));
            }
            else
            {
                SetLabelContent(String.Format(WorkItemUIResources.AbstractWorkItemExplorer_FOUND_MANY_FORMAT, name, count));
            }
        }

        public void SetRetrievalCancelledLabelContent(string name)
        {
            SetLabelContent(String.Format(WorkItemUIResources.AbstractWorkItemExplorer_CANCELED, name));
        }

        private void Show(IWorkItemSource source)
        {
            // The same object is kept here and shown, so GetCurrentInput returns exactly what the
            // list page is displaying.
            currentInput = new WorkItemViewerInput(source);
            content.Content = workItemListViewPage;
            workItemListViewPage.Show(currentInput);
        }

        public void ShowQuery(QueryDTO query, ProjectAreaWorkingCopy projectArea)
        {
            Show(new QueryWorkItemSource(query, projectArea));
        }

        public void ShowQuery(QueryDescriptorHandle queryDescriptorHandle)
        {
            Show(new QueryDescriptorWorkItemSource(queryDescriptorHandle));
        }

        public void ShowExpression(ITeamRepository repository, Expression expression, string name)
        {
            Show(new ExpressionWorkItemSource(repository, expression, name));
        }

        public void ShowWorkItemIds(string name, List<string> workItemIds, ProjectAreaWorkingCopy projectArea)
        {
            Show(new WorkItemArraySource(name, workItemIds, projectArea));
        }

        /// <summary>Shows a result the caller already has, without running a query.</summary>
        public void ShowPrefetchedResult(ResultSetDTO result, ProjectAreaWorkingCopy projectArea, string name)
        {
            // The list page gets the result first; the source built around that same result then
            // goes through the normal Show path.
            workItemListViewPage.ShowPrefetchedResult(result, name);
            Show(new PreFetchedResultWorkItemSource(result, projectArea, name));
        }
    }
}
