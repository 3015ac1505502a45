/*
 * Shows query results as a two-level tree in which each group key becomes a parent item and each
 * result row becomes a child work item. The ObservableCollection is the control's DataContext, so
 * UpdateView refills it and the bound tree redraws. Double-clicking a work item validates the
 * repository connection and opens the item in an editor. Right-clicking selects the row under the
 * pointer so that the context-menu handler, which reads SelectedItem, acts on that row.
 */
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.wrappers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Collections.Generic;

using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.workitem.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.common.wrapper;
namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    /// <summary>
    /// Interaction logic for QuerySectionListView.xaml
    /// </summary>
    public partial class QuerySectionListView : UserControl
    {
        /// <summary>
        /// Bound as DataContext in the constructor; UpdateView rebuilds its contents on each call.
        /// </summary>
        ObservableCollection<WorkitemDisplayTreeItem> workitemsList = new ObservableCollection<WorkitemDisplayTreeItem>();

        public QuerySectionListView()
        {
            InitializeComponent();
            this.DataContext = workitemsList;
        }

        /// <param name="groupMap"></param>
        public void UpdateView(IDictionary<string, List<MultipleQuerySectionDataModel.ResultRowDTOExt>> groupMap)
        {
            // A null or empty map returns before Clear, so the previously shown results stay on
            // screen.
            if (groupMap == null || groupMap.Count <= 0)
                return;

            this.workitemsList.Clear();

            // Groups are added in the order the dictionary enumerates its keys, with one root per
            // key whose row list is not null.
            for (int i = 0; i < groupMap.Keys.Count; i++)
            {
                List<MultipleQuerySectionDataModel.ResultRowDTOExt> workitems = groupMap[groupMap.Keys.ElementAt(i)];
                if (workitems != null)
                {
                    Dictionary<String, bool> collapsedNodes = new Dictionary<string, bool>();
                    RememberCollapsedNodes(collapsedNodes);
                    // The group root is built from the rows under this key and added to the bound
                    // collection.
                    WorkitemDisplayTreeItem root = CreateTree(workitems, groupMap.Keys.ElementAt(i));
                    if (root != null)
                        this.workitemsList.Add(root);
                }
            }
        }

        private WorkitemDisplayTreeItem CreateTree(List<MultipleQuerySectionDataModel.ResultRowDTOExt> workitems, string key)
        {
            if (workitems != null)
            {
                // The group node has only a name, with null for its other two constructor
                // arguments, and each row is attached beneath it.
                WorkitemDisplayTreeItem root = GetGroupItem(key);
                foreach (var item in workitems)
                {
                    // Each row carries its own repository id, so rows within one group may come
                    // from different repositories. When no repository is found, the overload
                    // without a repository is used instead.
                    ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepositoryById(item.repositoryId);
                    WorkitemDisplayTreeItem treeitem = repo != null ? WorkitemDisplayTreeItemUtil.CreateTreeItem(item.row, root, repo, 1, 3, 2) : WorkitemDisplayTreeItemUtil.CreateTreeItem(item.row, root, 1, 3, 2);
                    root.Add(treeitem);
                }
                return root;
            }
            return null;
        }

        /// <summary>
        /// get the new WorkitemDisplayTreeItem as the group 
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private WorkitemDisplayTreeItem GetGroupItem(string key)
        {
            return new WorkitemDisplayTreeItem(key, null, null);
        }

        /// <summary>
        /// get all the collapsed nodes
        /// </summary>
        /// <param name="collapsedNodes"></param>
        private void RememberCollapsedNodes(Dictionary<String, bool> collapsedNodes)
        {
            ItemCollection items = this.workitemtree.Items;
            // Only top-level items are checked, and only those whose container has been generated.
            // A group that is not realized has no container and is skipped.
            foreach (object item in items)
            {
                if (item is WorkitemDisplayTreeItem)
                {
                    WorkitemDisplayTreeItem witem = item as WorkitemDisplayTreeItem;
                    TreeViewItem container = this.workitemtree.ItemContainerGenerator.ContainerFromItem(witem) as TreeViewItem;
                    if (container != null && !container.IsExpanded)
                        collapsedNodes.Add(witem.Name, true);
                }
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeView)
            {
                object handle = (sender as TreeView).SelectedItem;
                // Group nodes also have the WorkitemDisplayTreeItem type, but their handle is not
                // a WorkItemDisplayWrapper, so double-clicking them opens nothing.
                if (handle is WorkitemDisplayTreeItem)
                {
                    WorkitemDisplayTreeItem item = handle as WorkitemDisplayTreeItem;
                    WorkItemDisplayWrapper wrapper = item.Handle as WorkItemDisplayWrapper;

                    if (wrapper != null)
                    {
                        ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                        if (repository != null)
                        {
                            // The connection is validated before the editor opens; the editor is
                            // opened by item ID within that repository.
                            RepositoryConnectionUtils.ValidateRepositoryConnection(sender as DependencyObject, repository.ConnectionInfo.RepositoryURI);
                            WorkItemEditorProviderUtil.OpenWorkIteminEditor(null, repository, wrapper.WorkItemItemID);
                        }
                    }
                }
            }
        }

        private void workitemtree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is TreeView)
            {
                object handle = (sender as TreeView).SelectedItem;
                // The visual element under the pointer is mapped to its TreeViewItem, which owns
                // the menu. SelectedItem supplies the data, so the two refer to the same row only
                // because the right-button handler selected it first.
                TreeViewItem tvi = GetTreeItem(e.OriginalSource as DependencyObject);

                if (handle is WorkitemDisplayTreeItem && tvi != null)
                {
                    WorkitemDisplayTreeItem item = handle as WorkitemDisplayTreeItem;
                    WorkItemDisplayWrapper wrapper = item.Handle as WorkItemDisplayWrapper;
                    if (wrapper != null)
                    {
                        if (tvi.ContextMenu == null)
                        {
                            // A menu is created on the first right-click of a row and reused on
                            // later ones.
                            tvi.ContextMenu = new ContextMenu();
                        }
                        tvi.ContextMenu.IsOpen = true;
                        Selection selection = Selection.CreateFromSingle(this, wrapper);
                        // Items are contributed after IsOpen is set, using a selection that holds
                        // only this work item.
                        ContextMenuHelper.ContributeItemsToContextMenu(selection, tvi.ContextMenu);
                    }
                }
            }
        }

        private void workitemtree_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
           
            TreeViewItem tvi = GetTreeItem(e.OriginalSource as DependencyObject);
            if (tvi != null)
            {
                // Selecting the row on right-button down makes SelectedItem refer to the clicked
                // row when ContextMenuOpening runs.
                tvi.IsSelected = true;
            }
        }

        private static TreeViewItem GetTreeItem(DependencyObject item)
        {
            // Walks up the visual tree until it reaches a TreeViewItem. It returns null when it
            // runs out of parents, for example when the click landed on empty tree space.
            while (item != null && !(item is TreeViewItem))
            {
                item = VisualTreeHelper.GetParent(item);
            }
            return item as TreeViewItem;
        }

    }
}
