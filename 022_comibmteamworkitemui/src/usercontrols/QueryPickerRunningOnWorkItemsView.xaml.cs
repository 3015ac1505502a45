/*
 * Builds the single-selection query tree for the base picker and uses a plain
 * WorkItemTreeViewDataProvider for each project area. The tree reports selection changes to the
 * base class and takes its item source from the base class's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using com.ibm.team.workitem.ui.explorer.internalimpl.queries;
using com.ibm.team.workitem.ui.navigator;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils.comparer;

namespace com.ibm.team.workitem.ui.usercontrols
{
    public class QueryPickerRunningOnWorkItemsView : AbstractQueryPickerRunningOnWorkItemsView
    {
        public QueryPickerRunningOnWorkItemsView()
        {
        }

        protected override TreeView CreateWorkitemTreeView()
        {
            TreeView treeView = new TreeView();
            // Thickness order is left, top, right, bottom, so this leaves 9 units below the last
            // item.
            treeView.Padding = new System.Windows.Thickness(1, 1, 1, 9);
            treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectionChanged);
            // If the XAML lacks a DataTemplate under this key, the tree keeps its default item
            // template.
            object resource = GetResource("QueriesDataTemplate");
            if (resource != null && resource is DataTemplate)
            {
                treeView.ItemTemplate = resource as DataTemplate;
            }
            // A Binding with no path binds ItemsSource to the DataContext itself, which the base
            // constructor sets to the project-area roots.
            treeView.SetBinding(TreeView.ItemsSourceProperty, new Binding());
            return treeView;
        }

        protected override WorkItemTreeViewDataProvider GetWorkitemDataProvider(ProjectAreaWorkingCopy projectArea)
        {
            return new WorkItemTreeViewDataProvider(projectArea);
        }
    }
}
