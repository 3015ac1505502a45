/*
 * Extends the WPF TreeView with a Ctrl+click multi-selection kept beside the built-in single
 * SelectedItem. selectedItems holds the marked items in the order they were marked. Mark adds an
 * item to that list or removes it, and paints or unpaints its container with the system highlight
 * colours. OnSelectedItemChanged empties the list and restarts it with the new item, so a plain
 * click drops a multi-selection. Both the Ctrl+click path and a selection change raise
 * SelectedItemsEvent with a copy from GetSelectedItems. The static helpers find containers through
 * ItemContainerGenerator, so items whose containers have not been generated are not found.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// The tree view of the views: it shows TreeItems (icon and name) unless given another item
    /// template, and lets the user select several items with Ctrl+click.
    /// </summary>
    public class CustomTreeView : TreeView
    {
        public delegate void SelectedItemsHandler(object sender, SelectedItemsEventArgs e);

        public class SelectedItemsEventArgs : EventArgs
        {
            public SelectedItemsEventArgs(List<object> selectedItems)
            {
                SelectedItems = selectedItems;
            }

            public List<object> SelectedItems { get; private set; }
        }

        /// <summary>
        /// Each item appears once; Mark checks Contains before adding.
        /// </summary>
        private readonly List<object> selectedItems = new List<object>();

        /// <summary>
        /// Raised when the set of selected items has changed.
        /// </summary>
        public event SelectedItemsHandler SelectedItemsEvent;

        public CustomTreeView()
        {
            ItemTemplate = CreateItemTemplate(false);
        }

        /// <summary>
        /// The selected items, in the order they were selected.
        /// </summary>
        public List<object> GetSelectedItems()
        {
            // The list is copied so that callers and event handlers cannot change the tree's own
            // list.
            List<object> result = new List<object>(selectedItems);
            // When nothing is marked, the built-in selection alone stands for the selection.
            if (result.Count == 0 && SelectedItem != null)
            {
                result.Add(SelectedItem);
            }
            return result;
        }

        /// <summary>
        /// The tree view items of the selected items whose containers exist.
        /// </summary>
        public List<TreeViewItem> GetSelectedTreeViewItems()
        {
            List<TreeViewItem> result = new List<TreeViewItem>();
            foreach (object item in GetSelectedItems())
            {
                TreeViewItem node = ContainerFromItem(this, item);
                if (node != null)
                {
                    result.Add(node);
                }
            }
            return result;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            TreeViewItem node = FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            // With Ctrl held, the click toggles the node's item instead of going to the TreeView's
            // own selection handling.
            if (node != null && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                object item = ItemOf(node);
                // If the list is empty while another item is selected in the built-in way, that
                // item is marked first so it stays part of the selection.
                if (selectedItems.Count == 0 && SelectedItem != null && SelectedItem != item)
                {
                    Mark(SelectedItem, true);
                }
                // A marked item is unmarked and an unmarked one is marked.
                Mark(item, !selectedItems.Contains(item));
                node.Focus();
                // Marking the event handled keeps the base TreeView from changing SelectedItem,
                // which would run OnSelectedItemChanged and empty the list.
                e.Handled = true;
                RaiseSelectedItems();
                return;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            // The loop runs over a copy because Mark removes items from the list while it runs;
            // unmarking also clears the highlight of the previously marked nodes.
            foreach (object item in selectedItems.ToArray())
            {
                Mark(item, false);
            }
            if (e.NewValue != null)
            {
                selectedItems.Add(e.NewValue);
            }
            RaiseSelectedItems();
        }

        private void Mark(object item, bool selected)
        {
            if (selected && !selectedItems.Contains(item))
            {
                selectedItems.Add(item);
            }
            else if (!selected)
            {
                selectedItems.Remove(item);
            }
            TreeViewItem node = ContainerFromItem(this, item);
            // The built-in selected item is left to the TreeView's own selection look. ClearValue
            // drops the local colours so the style's colours apply again.
            if (node != null && item != SelectedItem)
            {
                if (selected)
                {
                    node.Background = SystemColors.HighlightBrush;
                    node.Foreground = SystemColors.HighlightTextBrush;
                }
                else
                {
                    node.ClearValue(Control.BackgroundProperty);
                    node.ClearValue(Control.ForegroundProperty);
                }
            }
        }

        private void RaiseSelectedItems()
        {
            SelectedItemsHandler handler = SelectedItemsEvent;
            if (handler != null)
            {
                handler(this, new SelectedItemsEventArgs(GetSelectedItems()));
            }
        }

        private static object ItemOf(TreeViewItem node)
        {
            ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(node);
            // A node with no owning ItemsControl falls back to its DataContext as its item.
            return owner != null ? owner.ItemContainerGenerator.ItemFromContainer(node) : node.DataContext;
        }

        /// <summary>
        /// The tree view item that holds the element, or null.
        /// </summary>
        public static TreeViewItem FindParentTreeViewItem(DependencyObject element)
        {
            while (element != null && !(element is TreeViewItem))
            {
                // The walk uses the visual parent for Visuals and the logical parent for other
                // elements, such as text content elements, which have no visual parent.
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as TreeViewItem;
        }

        /// <summary>
        /// The tree view item of the item at any depth, among the items whose containers exist.
        /// </summary>
        public static TreeViewItem ContainerFromItem(ItemsControl parent, object item)
        {
            if (parent == null)
            {
                return null;
            }
            // Each generator only knows the containers of its own level, so a miss here searches
            // each child's container in turn, depth first.
            TreeViewItem node = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (node != null)
            {
                return node;
            }
            foreach (object child in parent.Items)
            {
                // A child without a generated container gives null here, which the null check at
                // the top turns into a miss for that branch.
                node = ContainerFromItem(parent.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl, item);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Icon and name of a TreeItem, with a check box before them for check trees.
        /// </summary>
        internal static HierarchicalDataTemplate CreateItemTemplate(bool withCheckBox)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            if (withCheckBox)
            {
                FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
                check.SetValue(CheckBox.IsThreeStateProperty, true);
                check.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                // The two-way binding makes a click on the box set CheckboxTreeItem.IsChecked.
                // That setter spreads the new state through the item's strategy.
                check.SetBinding(ToggleButtonIsChecked(), new Binding("IsChecked") { Mode = BindingMode.TwoWay });
                panel.AppendChild(check);
            }
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(FrameworkElement.WidthProperty, 16.0);
            image.SetValue(FrameworkElement.HeightProperty, 16.0);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
            image.SetBinding(Image.SourceProperty, new Binding("Icon"));
            panel.AppendChild(image);
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            panel.AppendChild(text);
            HierarchicalDataTemplate template = new HierarchicalDataTemplate(typeof(TreeItem));
            // An empty binding uses the item itself as the children's source, so the item is
            // enumerated for its children.
            template.ItemsSource = new Binding();
            template.VisualTree = panel;
            return template;
        }

        private static DependencyProperty ToggleButtonIsChecked()
        {
            return System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
        }

        /// <summary>
        /// A right-click selects the node under the mouse, unless it is one of the selected nodes.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            TreeViewItem node = FindParentTreeViewItem(e.OriginalSource as DependencyObject);
            // A right-click on an unmarked node selects it, so the menu acts on that node. Setting
            // IsSelected runs OnSelectedItemChanged, which empties the marks. A right-click on a
            // marked node keeps the multi-selection.
            if (node != null && !selectedItems.Contains(ItemOf(node)))
            {
                node.IsSelected = true;
                node.Focus();
            }
            base.OnPreviewMouseRightButtonDown(e);
        }

        /// <summary>
        /// Before the parts build a context menu, Tag holds the node of the selected item: the
        /// TreeViewItem that their menus open on.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (SelectedItem != null)
            {
                // Tag is null when the selected item's container has not been generated.
                Tag = ContainerFromItem(this, SelectedItem);
            }
            base.OnContextMenuOpening(e);
        }
    }
}
