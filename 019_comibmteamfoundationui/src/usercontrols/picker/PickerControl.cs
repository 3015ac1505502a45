using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;

namespace com.ibm.team.foundation.ui.usercontrols.picker
{
    /// <summary>
    /// An item to pick: its label, image and the object it stands for.
    /// </summary>
    public class PickerItem
    {
        public PickerItem(string label, ImageSource image, object data)
        {
            Label = label;
            Image = image;
            Data = data;
        }

        public string Label { get; private set; }

        public ImageSource Image { get; private set; }

        public object Data { get; private set; }
    }

    /// <summary>
    /// The items that a PickerControl offers.
    /// </summary>
    public class PickerDataContext
    {
        public PickerDataContext(List<PickerItem> items)
        {
            Items = items ?? new List<PickerItem>();
        }

        public List<PickerItem> Items { get; private set; }
    }

    /// <summary>
    /// A filter box over a list of items: typing narrows the list to the items whose label holds
    /// the text. It tells when an item gets selected, unselected or double-clicked.
    /// </summary>
    public class PickerControl : UserControl
    {
        private readonly TextBox filter = new TextBox { Margin = new Thickness(0, 0, 0, 4) };
        private readonly ListBox list = new ListBox { SelectionMode = SelectionMode.Single, MinHeight = 150 };

        public event EventHandler PickerItemSelected;

        public event EventHandler PickerItemUnselected;

        public event EventHandler PickerItemDoubleClicked;

        public PickerControl()
        {
            list.ItemTemplate = CreateItemTemplate();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(filter, Dock.Top);
            panel.Children.Add(filter);
            panel.Children.Add(list);
            Content = panel;
            filter.TextChanged += delegate
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(list.ItemsSource);
                if (view != null)
                {
                    view.Refresh();
                }
            };
            list.SelectionChanged += delegate
            {
                Raise(list.SelectedItem != null ? PickerItemSelected : PickerItemUnselected);
            };
            list.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e)
            {
                if (list.SelectedItem != null)
                {
                    Raise(PickerItemDoubleClicked);
                }
            };
        }

        public void InitPicker(PickerDataContext context)
        {
            list.ItemsSource = context.Items;
            CollectionViewSource.GetDefaultView(list.ItemsSource).Filter = delegate(object item)
            {
                PickerItem pickerItem = item as PickerItem;
                return String.IsNullOrEmpty(filter.Text) || (pickerItem != null && pickerItem.Label != null
                    && pickerItem.Label.IndexOf(filter.Text, StringComparison.CurrentCultureIgnoreCase) >= 0);
            };
            filter.Focus();
        }

        /// <summary>
        /// The object of the selected item, or null.
        /// </summary>
        public object GetSelectedItem()
        {
            PickerItem item = list.SelectedItem as PickerItem;
            return item != null ? item.Data : null;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static DataTemplate CreateItemTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(FrameworkElement.WidthProperty, 16.0);
            image.SetValue(FrameworkElement.HeightProperty, 16.0);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 4, 0));
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            panel.AppendChild(image);
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Label"));
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }
    }
}
