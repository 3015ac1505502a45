/*
 * Builds the multi-select query tree from a CustomTreeView and reports all selected items instead
 * of the single one tracked by the base class. A further subclass keeps the same tree but swaps in
 * StaticQueryTreeViewDataProvider, so only the way each project area's root is built changes. As
 * in the single-select picker, ItemsSource binds to the DataContext that the base constructor
 * fills.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public class QueryPickerWithMultiSelectRunningOnWorkItemsView : AbstractQueryPickerRunningOnWorkItemsView
    {
        public QueryPickerWithMultiSelectRunningOnWorkItemsView()
        {
        }

        protected override TreeView CreateWorkitemTreeView()
        {
            // The CustomTreeView type is what lets GetSelectedTreeItems return more than one item.
            CustomTreeView treeView = new CustomTreeView();
            treeView.Padding = new System.Windows.Thickness(1, 1, 1, 9);
            treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectionChanged);
            object resource = GetResource("QueriesDataTemplate");
            if (resource != null && resource is DataTemplate)
            {
                treeView.ItemTemplate = resource as DataTemplate;
            }  
            treeView.SetBinding(TreeView.ItemsSourceProperty, new Binding());
            return treeView;
        }

        /// <summary>
        /// Returns null when the tree is not a CustomTreeView, which happens when the base
        /// constructor fell back to a plain TreeView.
        /// </summary>
        public override List<Object> GetSelectedTreeItems()
        {
            if (workItemTreeView is CustomTreeView)
            {
                return ((CustomTreeView)workItemTreeView).GetSelectedItems();
            }
            return null;
        }

        protected override WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea)
        {
            return new WorkItemTreeViewDataProvider(projectArea);
        }
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal; only the data provider differs from
    /// its parent.
    /// </summary>
    class StaticQueryPickerWithMultiSelectRunningOnWorkItemsView : QueryPickerWithMultiSelectRunningOnWorkItemsView
    {
        protected override WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea)
        {
            return new StaticQueryTreeViewDataProvider(projectArea);
        }
    }
}
