using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.resources;

namespace com.ibm.team.process.ui.authentication
{
    /// <summary>
    /// Lets the user choose one of a list of items (by label); double-click or OK chooses.
    /// GetSelectedItem is the chosen item after OK, null otherwise.
    /// </summary>
    public class SimpleSelectionDialog : RTCDialog
    {
        private readonly ListBox list;
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();
        private readonly StackPanel extras = new StackPanel();
        private SelectionListItem selected;

        public SimpleSelectionDialog(DependencyObject parent, string title, List<SelectionListItem> items, int width, int height)
            : base(parent)
        {
            Title = title;
            Width = width > 0 ? width : 300;
            Height = height > 0 ? height : 300;
            MinWidth = 200;
            MinHeight = 150;

            list = new ListBox { DisplayMemberPath = "Label", Margin = new Thickness(0, 0, 0, 8) };
            if (items != null)
            {
                list.ItemsSource = items;
            }
            DockPanel panel = new DockPanel { Margin = new Thickness(10), LastChildFill = true };
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(extras, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(extras);
            panel.Children.Add(list);
            Content = panel;

            buttons.SetActionHandler(this);
            buttons.EnableActionButton = false;
            list.SelectionChanged += delegate { buttons.EnableActionButton = list.SelectedItem != null; };
            list.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e)
            {
                if (list.SelectedItem != null)
                {
                    PerformAction();
                }
            };
            if (items != null && items.Count > 0)
            {
                list.SelectedIndex = 0;
            }
        }

        /// <summary>Room under the list for the controls of subclasses.</summary>
        protected StackPanel ExtraControls
        {
            get { return extras; }
        }

        public SelectionListItem GetSelectedItem()
        {
            return selected;
        }

        public override void PerformAction()
        {
            selected = list.SelectedItem as SelectionListItem;
            base.PerformAction();
        }
    }

    /// <summary>
    /// Lets the user choose a project area (or another item of the list) to pick or create an
    /// item in: createCR tells whether "create a new ..." was ticked.
    /// </summary>
    public class ProjectAreaSelectionDialog : SimpleSelectionDialog
    {
        private readonly CheckBox createBox;

        public ProjectAreaSelectionDialog(DependencyObject parent, string title, List<SelectionListItem> items, int width, int height)
            : this(parent, title, items, null, width, height)
        {
        }

        /// <param name="itemTypeLabel">The kind of item that can be created (e.g. "Defect"); empty for a general label.</param>
        public ProjectAreaSelectionDialog(DependencyObject parent, string title, List<SelectionListItem> items, string itemTypeLabel, int width, int height)
            : base(parent, title, items, width, height)
        {
            string label = string.IsNullOrEmpty(itemTypeLabel)
                ? SelectionDialogsResources.CreateNew
                : string.Format(SelectionDialogsResources.CreateNewOfType, itemTypeLabel);
            createBox = new CheckBox { Content = label, Margin = new Thickness(0, 0, 0, 8) };
            ExtraControls.Children.Add(createBox);
        }

        /// <summary>True when the user chose to create a new item rather than pick an existing one.</summary>
        public bool createCR { get; private set; }

        public override void PerformAction()
        {
            createCR = createBox.IsChecked == true;
            base.PerformAction();
        }
    }
}
