using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// A list view whose rows are sorted by a column when its header is clicked; clicking the same
    /// header again reverses the order. A column sorts by its SortPropertyName when it has one,
    /// else by the path of its DisplayMemberBinding.
    /// </summary>
    public class SortableListView : ListView
    {
        /// <summary>
        /// Attached to a GridViewColumn: the property of the rows that the column sorts by.
        /// </summary>
        public static readonly DependencyProperty SortPropertyNameProperty =
            DependencyProperty.RegisterAttached("SortPropertyName", typeof(string), typeof(SortableListView));

        public static string GetSortPropertyName(GridViewColumn column)
        {
            return (string)column.GetValue(SortPropertyNameProperty);
        }

        public static void SetSortPropertyName(GridViewColumn column, string value)
        {
            column.SetValue(SortPropertyNameProperty, value);
        }

        private string sortPath;
        private ListSortDirection direction = ListSortDirection.Ascending;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnHeaderClick));
        }

        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Column == null)
            {
                return;
            }
            string path = GetSortPropertyName(header.Column);
            Binding binding = header.Column.DisplayMemberBinding as Binding;
            if (path == null && binding != null && binding.Path != null)
            {
                path = binding.Path.Path;
            }
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            direction = path == sortPath && direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            sortPath = path;
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(path, direction));
            view.Refresh();
        }
    }
}
