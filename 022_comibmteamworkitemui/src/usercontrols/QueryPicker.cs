/*
 * Supplies the WPF tree and the data provider for a query picker built on AbstractQueryPicker.
 */
namespace com.ibm.team.workitem.ui.usercontrols
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using com.ibm.team.foundation.ui;

    using com.ibm.team.workitem.ui.navigator;


    public class QueryPicker : AbstractQueryPicker
    {

        protected override TreeView CreateWorkitemTreeView()
        {
            TreeView tree = new TreeView();
            tree.Padding = new Thickness(1,1,1,9);
            tree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectionChanged);
            object itemTemplate = GetResource("QueriesDataTemplate");
            // The template is applied only when the resource is a DataTemplate; otherwise the
            // tree's default item display is kept.
            if (itemTemplate != null && itemTemplate is DataTemplate)
            {
                tree.ItemTemplate = itemTemplate as DataTemplate;
            }
            // A Binding with no path binds ItemsSource to the tree's own DataContext.
            tree.SetBinding(TreeView.ItemsSourceProperty, new Binding());

            return tree;
        }

        protected override WorkItemTreeViewDataProvider GetWorkitemDataProvider(com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea)
        {
            return new WorkItemTreeViewDataProvider(projectArea);
        }
    }
}
