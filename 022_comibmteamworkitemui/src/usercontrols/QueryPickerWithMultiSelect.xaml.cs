/*
 * Multi-select form of the query picker. It builds a CustomTreeView that binds to the data context
 * and answers selection queries with that view's own list of selected items.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using com.ibm.team.foundation.ui;
using System.Collections.Generic;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.usercontrols
{
	public class QueryPickerWithMultiSelect : AbstractQueryPicker
	{
        protected override TreeView CreateWorkitemTreeView() {
            CustomTreeView workItemTreeView = new CustomTreeView();
            workItemTreeView.Padding = new Thickness(1, 1, 1, 9);
            // Keeps the base class's single selection current, which the double-click and Enter
            // events depend on.
            workItemTreeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectionChanged);
            object workItemDataTemplate = GetResource("QueriesDataTemplate");
            if (workItemDataTemplate != null && workItemDataTemplate is DataTemplate)
                workItemTreeView.ItemTemplate = workItemDataTemplate as DataTemplate;
            // An empty Binding binds ItemsSource to the DataContext itself, which is the TreeItems
            // the base constructor assigns.
            workItemTreeView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());

            return workItemTreeView;
        }

        public override List<Object> GetSelectedTreeItems() {
            if (workItemTreeView is CustomTreeView) {
                return (workItemTreeView as CustomTreeView).GetSelectedItems();
            }
            // Reached only when the base fell back to a plain TreeView.
            return null;
        }

        protected override WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea) {
            return new WorkItemTreeViewDataProvider(projectArea);
        }
    }
}
