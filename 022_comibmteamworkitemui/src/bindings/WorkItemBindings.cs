/*
 * Routes the work item commands to handlers through WPF command bindings. Each binding forwards
 * WPF's CanExecute and Executed events to its overrides; CanExecuteCommand lets the same
 * enablement check be run directly. Most handlers turn their sender and parameter into work item
 * wrappers through WorkItemCommandTargets, check or resolve the repository connection, act on each
 * target and mark the event handled so routing stops. Both refresh bindings bind
 * RefreshWorkItemTreeItem, so which one handles the command depends on whose CommandBindings holds
 * it. The duplicate search turns a work item's summary into a full text query shown in the
 * explorer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.workitem.ui.usercontrols;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.wizards.newworkitem;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.web.location;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

namespace com.ibm.team.workitem.ui.bindings
{
    /// <summary>
    /// A work item command binding whose enablement can also be asked outside of WPF's routing
    /// (the web view asks it for the menu items it shows).
    /// </summary>
    public abstract class AbstractWICommandBinding : CommandBinding
    {
        protected AbstractWICommandBinding(ICommand command)
        {
            // The lambdas forward to the abstract overrides, so a subclass only implements
            // OnCanExecute and OnExecuted and never touches the events.
            Command = command;
            CanExecute += (sender, e) => OnCanExecute(sender, e);
            Executed += (sender, e) => OnExecuted(sender, e);
        }

        /// <summary>Whether the command can run for the sender (a menu item, a tree, a view).</summary>
        public bool CanExecuteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The override writes its answer into e.CanExecute, which is read back here; the
            // caller supplies the event args, and the same override serves WPF's routed check.
            OnCanExecute(sender, e);
            return e.CanExecute;
        }

        protected abstract void OnCanExecute(object sender, CanExecuteRoutedEventArgs e);

        protected abstract void OnExecuted(object sender, ExecutedRoutedEventArgs e);
    }

    /// <summary>
    /// The work items a work item command acts on, from where it was given: the work item
    /// explorer's selection, a work item wrapper (menu contributions), the selected node of a tree
    /// (the history tree), or a wrapper in a contributed menu item's Tag.
    /// </summary>
    internal static class WorkItemCommandTargets
    {
        /// <summary>
        /// Precedence: an explorer sender always wins and its selection is used whatever the
        /// parameter; otherwise a menu item can supply the parameter, a wrapper parameter gives one
        /// target, and finally the selected node of a tree (from the parameter, else the sender)
        /// counts when its Handle is a wrapper. When nothing matches, the list is empty and the
        /// commands using it are disabled.
        /// </summary>
        internal static List<WorkItemWrapper> Get(object sender, object parameter)
        {
            List<WorkItemWrapper> targets = new List<WorkItemWrapper>();
            WorkItemExplorer explorer = sender as WorkItemExplorer;
            if (explorer != null)
            {
                // Every selected row becomes a new history wrapper; an empty selection returns an
                // empty list.
                foreach (WorkItemListViewItem item in explorer.GetSelectedItems())
                {
                    targets.Add(FromListItem(item));
                }
                return targets;
            }
            MenuItem menuItem = sender as MenuItem;
            if (parameter == null && menuItem != null)
            {
                // Only when no parameter came with the command; CommandParameter is preferred, and
                // Tag is used only when it is null, e.g. a contributed menu item holding a wrapper
                // in Tag.
                parameter = menuItem.CommandParameter ?? menuItem.Tag;
            }
            WorkItemWrapper wrapper = parameter as WorkItemWrapper;
            if (wrapper != null)
            {
                targets.Add(wrapper);
                return targets;
            }
            TreeView tree = (parameter as TreeView) ?? (sender as TreeView);
            if (tree != null)
            {
                TreeItem node = tree.SelectedItem as TreeItem;
                WorkItemWrapper handle = node != null ? node.Handle as WorkItemWrapper : null;
                if (handle != null)
                {
                    targets.Add(handle);
                }
            }
            return targets;
        }

        /// <summary>A wrapper for a row of the work item explorer.</summary>
        internal static WorkItemHistoryWrapper FromListItem(WorkItemListViewItem item)
        {
            // A row without a project area gives a null repository and URL; the wrapper is still
            // built, but Repository later returns null for it and Open skips it.
            ITeamRepository repository = item.ProjectArea != null ? item.ProjectArea.Parent : null;
            string repositoryUrl = repository != null ? repository.ConnectionInfo.RepositoryURI : null;
            WorkItemHistoryWrapper wrapper = new WorkItemHistoryWrapper(repositoryUrl, item.ItemId, item.Summary, item.Id, repository);
            wrapper.ProjectArea = item.ProjectArea;
            wrapper.Type = item.WorkItemType;
            return wrapper;
        }

        /// <summary>
        /// Returns null without calling the connection utility when the wrapper or its URL is null;
        /// otherwise the result of ValidateRepositoryConnection for that URL and parent.
        /// </summary>
        internal static ITeamRepository Repository(DependencyObject parent, WorkItemWrapper wrapper)
        {
            if (wrapper == null || wrapper.RepositoryURL == null)
            {
                return null;
            }
            return RepositoryConnectionUtils.ValidateRepositoryConnection(parent, wrapper.RepositoryURL);
        }

        internal static bool IsLoggedIn(WorkItemWrapper wrapper)
        {
            if (wrapper == null || wrapper.RepositoryURL == null)
            {
                return false;
            }
            // Unlike Repository, this only looks up the repository by URL, so only one that is
            // already logged in counts; a URL with no known repository gives false.
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(wrapper.RepositoryURL);
            return repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN;
        }
    }

    /// <summary>Opens the selected work items in the work item editor.</summary>
    public class OpenWorkItemInEditorBinding : AbstractWICommandBinding
    {
        public OpenWorkItemInEditorBinding()
            : base(WorkItemCommands.OpenWorkIteminEditor)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled with one or more targets; the login state is checked only when each one is
            // opened.
            e.CanExecute = WorkItemCommandTargets.Get(sender, e.Parameter).Count > 0;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DependencyObject parent = sender as DependencyObject;
            // Each target is opened on its own; parent is null when the sender is not a
            // DependencyObject.
            foreach (WorkItemWrapper wrapper in WorkItemCommandTargets.Get(sender, e.Parameter))
            {
                Open(parent, wrapper);
            }
            e.Handled = true;
        }

        /// <summary>Opens a row of the work item explorer in the editor.</summary>
        public static void OpenWorkIteminEditor(DependencyObject parent, WorkItemListViewItem item)
        {
            if (item != null)
            {
                Open(parent, WorkItemCommandTargets.FromListItem(item));
            }
        }

        /// <summary>Opens a work item in the editor (the connection is checked, and made, first).</summary>
        public static void OpenWorkIteminEditor(DependencyObject parent, WorkItemWrapper wrapper)
        {
            Open(parent, wrapper);
        }

        private static void Open(DependencyObject parent, WorkItemWrapper wrapper)
        {
            ITeamRepository repository = WorkItemCommandTargets.Repository(parent, wrapper);
            // Targets whose repository cannot be resolved or is not logged in are skipped without
            // a message.
            if (repository == null || repository.State != TeamRepositoryState.STATE_LOGGED_IN)
            {
                return;
            }
            // A history wrapper is opened as it is; other wrappers open by their item id when it
            // is non-empty, else by their numeric id.
            WorkItemHistoryWrapper history = wrapper as WorkItemHistoryWrapper;
            if (history != null)
            {
                WorkItemEditorProviderUtil.OpenWorkIteminEditor(parent, history);
            }
            else if (!string.IsNullOrEmpty(wrapper.WorkItemItemID))
            {
                WorkItemEditorProviderUtil.OpenWorkIteminEditor(parent, repository, wrapper.WorkItemItemID);
            }
            else
            {
                WorkItemEditorProviderUtil.OpenWorkIteminEditor(parent, repository, wrapper.WorkItemID);
            }
        }
    }

    /// <summary>Opens the selected work items in the web UI.</summary>
    public class OpenWorkItemBinding : AbstractWICommandBinding
    {
        public OpenWorkItemBinding()
            : base(WorkItemCommands.OpenWorkItem)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WorkItemCommandTargets.Get(sender, e.Parameter).Count > 0;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (WorkItemWrapper wrapper in WorkItemCommandTargets.Get(sender, e.Parameter))
            {
                ITeamRepository repository = WorkItemCommandTargets.Repository(sender as DependencyObject, wrapper);
                if (repository == null)
                {
                    // A target without a repository is skipped and the loop goes on with the
                    // others.
                    continue;
                }
                // A positive numeric id is preferred: WorkItemID 42 builds the view URL from "42";
                // 0 or less falls back to the item id.
                ResourceLocation location = wrapper.WorkItemID > 0
                    ? WorkItemWebUrl.GetViewWorkItemWebUrl(wrapper.WorkItemID.ToString(), repository)
                    : WorkItemWebUrl.GetViewWorkItemWebUrlFromItemID(wrapper.WorkItemItemID, repository);
                // No location means nothing is opened for that target.
                if (location != null)
                {
                    WorkItemClientUIEnvironment.CurrentWorkItemWebUIProvider.OpenWebURL(location.WebURL);
                }
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// Finds the work items that may be duplicates of the selected one: the work items of its
    /// project area whose summary holds the words of its summary, shown in the work item explorer.
    /// </summary>
    public class PotentialDuplicateWorkItemBindings : AbstractWICommandBinding
    {
        public PotentialDuplicateWorkItemBindings()
            : base(WorkItemCommands.FindPotentialDuplicates)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            List<WorkItemWrapper> targets = WorkItemCommandTargets.Get(sender, e.Parameter);
            // Exactly one target whose repository is already logged in; two selected rows, or
            // none, disable the command.
            e.CanExecute = targets.Count == 1 && WorkItemCommandTargets.IsLoggedIn(targets[0]);
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<WorkItemWrapper> targets = WorkItemCommandTargets.Get(sender, e.Parameter);
            // The count is checked again, so with zero or several targets nothing runs, yet the
            // event is still marked handled.
            if (targets.Count == 1)
            {
                PotentialDuplicates.Show(sender as DependencyObject, targets[0]);
            }
            e.Handled = true;
        }
    }

    /// <summary>Runs the selected saved query and shows its work items in the explorer.</summary>
    public class ShowWorkItemsBinding : AbstractWICommandBinding
    {
        public ShowWorkItemsBinding()
            : base(WorkItemCommands.ShowWorkItems)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled by a query wrapper passed as parameter or by a selected tree node of type
            // QUERY; a selected folder disables it.
            e.CanExecute = e.Parameter is WorkItemQueryWrapper || SelectedQueryNode(sender) != null;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A query wrapper parameter takes precedence over any tree selection.
            WorkItemQueryWrapper wrapper = e.Parameter as WorkItemQueryWrapper;
            if (wrapper != null)
            {
                WorkItemsUIUtil.ShowQuery(wrapper);
            }
            else
            {
                WorkItemTreeViewItem node = SelectedQueryNode(sender);
                DependencyObject source = sender as DependencyObject;
                if (node != null)
                {
                    // Falls back to the current thread's dispatcher when the sender is not a
                    // DependencyObject.
                    WorkItemTreeItemUtil.ActOnSelectedTreeItem(source != null ? source.Dispatcher : Dispatcher.CurrentDispatcher, node);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Asks the query picker first, then the picker running on the work items view, then the
        /// generic tree lookup; only a WorkItemTreeViewItem of type QUERY is returned, every other
        /// selection gives null.
        /// </summary>
        private static WorkItemTreeViewItem SelectedQueryNode(object sender)
        {
            TreeItem selected;
            AbstractQueryPicker picker = sender as AbstractQueryPicker;
            AbstractQueryPickerRunningOnWorkItemsView pickerOnView = sender as AbstractQueryPickerRunningOnWorkItemsView;
            if (picker != null)
            {
                selected = picker.GetSelectedItem();
            }
            else if (pickerOnView != null)
            {
                selected = pickerOnView.GetSelectedItem();
            }
            else
            {
                selected = CommandHandlersUtil.GetTreeItem(sender);
            }
            WorkItemTreeViewItem node = selected as WorkItemTreeViewItem;
            return node != null && node.Type == WorkItemTreeItemType.QUERY ? node : null;
        }
    }

    /// <summary>Creates a work item in the web UI, in the project area of the selected node.</summary>
    public class NewWorkItemBinding : AbstractWICommandBinding
    {
        public NewWorkItemBinding()
            : base(WorkItemCommands.CreateWorkItem)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            // Enabled only for a project area whose repository is logged in; a project area
            // without a parent repository disables it.
            e.CanExecute = projectArea != null && projectArea.Parent != null && projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Executed does not check the login again; it only needs a project area.
            ProjectAreaWorkingCopy projectArea = CommandHandlersUtil.GetProjectArea(sender);
            if (projectArea != null)
            {
                NewWorkItemUtil.CreateNewWorkItem(sender as DependencyObject, projectArea);
            }
            e.Handled = true;
        }
    }

    /// <summary>Reloads the selected node of the query tree (a folder's queries, or a query).</summary>
    public class RefreshWorkItemQueriesBinding : AbstractWICommandBinding
    {
        public RefreshWorkItemQueriesBinding()
            : base(WorkItemCommands.RefreshWorkItemTreeItem)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any query tree node counts, folder or query alike.
            e.CanExecute = CommandHandlersUtil.GetTreeItem(sender) is WorkItemTreeViewItem;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WorkItemTreeViewItem node = CommandHandlersUtil.GetTreeItem(sender) as WorkItemTreeViewItem;
            if (node != null)
            {
                // GetDispatcher may give null, in which case the current thread's dispatcher is
                // used.
                Dispatcher dispatcher = CommandHandlersUtil.GetDispatcher(sender) ?? Dispatcher.CurrentDispatcher;
                WorkItemTreeItemUtil.RefreshWorkItemTreeItem(node, dispatcher);
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// Reloads the work item history: the selected day folder, or the whole history when the
    /// history node itself is selected.
    /// </summary>
    public class RefreshWorkItemHistoryBinding : AbstractWICommandBinding
    {
        public RefreshWorkItemHistoryBinding()
            : base(WorkItemCommands.RefreshWorkItemTreeItem)
        {
        }

        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedNode(sender, e.Parameter) != null;
        }

        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TreeItem node = SelectedNode(sender, e.Parameter);
            if (node != null)
            {
                DependencyObject source = sender as DependencyObject;
                Dispatcher dispatcher = source != null ? source.Dispatcher : Dispatcher.CurrentDispatcher;
                WIHistoryTreeItem historyNode = node as WIHistoryTreeItem;
                // A history folder reloads only its own items and a node that is not a history
                // item, such as the history root, reloads the whole tree; a history node of any
                // other type falls through both branches, so nothing is reloaded though the event
                // is handled.
                if (historyNode != null && historyNode.Type == WIHistoryTreeItemType.FOLDER)
                {
                    WIHistoryTreeUtil.RefreshItemsInTree(historyNode, dispatcher);
                }
                else if (historyNode == null)
                {
                    WIHistoryTreeUtil.RefreshWIHistoryTree(node, dispatcher);
                }
            }
            e.Handled = true;
        }

        private static TreeItem SelectedNode(object sender, object parameter)
        {
            // The tree comes from the parameter, else the sender, else a menu item's
            // CommandParameter; with none of these the command is disabled.
            TreeView tree = (parameter as TreeView) ?? (sender as TreeView);
            if (tree == null && sender is MenuItem)
            {
                tree = ((MenuItem)sender).CommandParameter as TreeView;
            }
            return tree != null ? tree.SelectedItem as TreeItem : null;
        }
    }
}

namespace com.ibm.team.workitem.ui.bindings
{
    using com.ibm.team.foundation.ui.util;
    using com.ibm.team.workitem.client.util;
    using com.ibm.team.workitem.common.expression;
    using com.ibm.team.workitem.ui.resources;

    /// <summary>
    /// Shows, in the work item explorer, the work items whose text matches the summary of a work
    /// item (a full text search of the repository).
    /// </summary>
    internal static class PotentialDuplicates
    {
        /// <summary>
        /// Needs a logged-in repository for the wrapper and a non-empty summary; the summary is
        /// read only from history and display wrappers, so any other wrapper type returns here.
        /// </summary>
        internal static void Show(DependencyObject parent, WorkItemWrapper wrapper)
        {
            ITeamRepository repository = WorkItemCommandTargets.Repository(parent, wrapper);
            if (repository == null || repository.State != TeamRepositoryState.STATE_LOGGED_IN)
            {
                return;
            }
            string summary = null;
            if (wrapper is WorkItemHistoryWrapper)
            {
                summary = ((WorkItemHistoryWrapper)wrapper).Summary;
            }
            else if (wrapper is WorkItemDisplayWrapper)
            {
                summary = ((WorkItemDisplayWrapper)wrapper).Summary;
            }
            if (string.IsNullOrEmpty(summary))
            {
                return;
            }
            // The summary may hold markup: HtmlToStringConverter turns it into text and HtmlDecode
            // then turns entities back into characters, e.g. "a &amp; b" becomes "a & b".
            string text = System.Web.HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(summary));
            // The whole decoded summary becomes one fullText contains condition; no other
            // condition is added, and the results open under the duplicates toolbar title.
            Expression expression = QueryUtils.CreateFullTextExpression(text);
            WorkItemsUIUtil.ShowWorkItemsFromExpression(repository, expression, WorkItemUIResources.PotentialDuplicates_Toolbar_Title);
        }
    }
}
