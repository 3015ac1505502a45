/*
 * Inline editor for a change set comment in the pending changes tree: a text block shows the
 * comment and a text box edits it. MakeEditable and MakeNonEditable swap them. Clicking the text
 * block of the selected node, or calling EditNode, starts editing. Enter saves the text through
 * EditInPlaceChangeSetCommnetHandler, and Escape restores the text block.
 * GetSelectedParentTreeViewItem finds the selected TreeViewItem whose Header TreeItem carries the
 * ChangeSetSyncDTO. LayoutUpdated handlers keep focus on whichever element is visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.rest.client.sync;
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui.uiutil
{
    public partial class EditableChangeSetCommentNode : UserControl
    {
        /// <summary>
        /// Set only by EditNode and passed to the save handler; it stays null if editing starts by
        /// a click before EditNode has run.
        /// </summary>
        PendingChangesControl control;
        public EditableChangeSetCommentNode()
        {
            InitializeComponent();
        } 

        private void _textBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so focus is taken back each time while
            // the block is visible and unfocused.
            _textBlock.LayoutUpdated += new System.EventHandler(_textBlock_LayoutUpdated);

        }

        void _textBlock_LayoutUpdated(object sender, System.EventArgs e)
        {
            if (_textBlock.Visibility == Visibility.Visible && !_textBlock.IsFocused)
            {
                _textBlock.Focus();
            }
        }

        private void _textBox_Loaded(object sender, RoutedEventArgs e)
        {
            _textBox.LayoutUpdated += new System.EventHandler(_textBox_LayoutUpdated);
        }

        void _textBox_LayoutUpdated(object sender, System.EventArgs e)
        {
            if (_textBox.Visibility == Visibility.Visible && !_textBox.IsFocused)
            {
                _textBox.Focus();
            }
        }
        private void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {}

        /// <summary>
        /// Handles both key events and other routed events; any event that is not a KeyEventArgs
        /// saves directly.
        /// </summary>
        private void _textBox_SaveText(object sender, RoutedEventArgs e)
        {
            if (!_textBox.IsVisible)
            {
                return;
            }

            
            // Escape throws the edit away by copying the text block's text back into the box. Any
            // key other than Escape or Enter is ignored.
            if ((e as KeyEventArgs) != null)
            {
                if ((e as KeyEventArgs).Key == Key.Escape)
                {
                    MakeNonEditable();
                    _textBox.Text = _textBlock.Text;
                    return;
                }
                else if ((e as KeyEventArgs).Key != Key.Enter)
                {
                    return;
                }
            }

            // The text is saved only when the event source lies inside a selected TreeViewItem;
            // otherwise the box stays open.
            TreeViewItem tv = GetSelectedParentTreeViewItem(e.OriginalSource);
            if (tv == null)
            {
                return;
            }
            TreeItem selectedItem = tv.Header as TreeItem;

            EditInPlaceChangeSetCommnetHandler setComment = new EditInPlaceChangeSetCommnetHandler(control, selectedItem);
            setComment.SaveComment(_textBox.Text);

            MakeNonEditable();
        }

        private void _textBlock_MakeEditable(object sender, MouseButtonEventArgs e)
        {
            if (!_textBlock.IsVisible)
            {
                return;
            }

            TreeViewItem tv = GetSelectedParentTreeViewItem(e.OriginalSource);
            // Editing starts only when the selected TreeViewItem's item source is this control's
            // DataContext. Marking the click handled stops it from bubbling further.
            if (tv != null && tv.Items.SourceCollection == this.DataContext)
            {
                TreeItem selectedItem = tv.Header as TreeItem;
                ChangeSetSyncDTO changeSet = selectedItem.Handle as ChangeSetSyncDTO;

                _textBox.Text = changeSet.ChangeSetComment;
                MakeEditable();

                e.Handled = true;
            }

        }

        /// <summary>
        /// Each time the box appears, it reloads the comment from the DTO and selects all of it, so
        /// typing replaces the old text.
        /// </summary>
        private void _textBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_textBox.IsVisible)
            {
                // Start by getting the correct node and initializing the textbox with the proper text.
                TreeViewItem tv = GetSelectedParentTreeViewItem(sender);
                if (tv == null)
                {
                    return;
                }
                TreeItem selectedItem = tv.Header as TreeItem;
                ChangeSetSyncDTO changeSet = selectedItem.Handle as ChangeSetSyncDTO;
                _textBox.Text = changeSet.ChangeSetComment;

                _textBox.SelectAll();

                // Attempt to focus immediately; if it fails, then use the Dispatcher to queue focus
                if (!_textBox.Focus())
                {
                    // Focus can fail before the box is ready, so one more attempt is queued at
                    // Input priority.
                    _textBox.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Threading.ThreadStart(delegate
                    {
                        _textBox.Focus();
                    }));
                }
            }
        }

        /// <summary>
        /// Returns null for a Run, because VisualTreeHelper.GetParent accepts only visuals and a
        /// Run is a content element.
        /// </summary>
        private TreeViewItem GetSelectedParentTreeViewItem(object child)
        {
            // go up the tree to the first TreeViewItem found

            if (child == null || !(child is DependencyObject))
            {
                return null;
            }

            // If the first one is a run element return null
            if (child is Run)
            {
                return null;
            }

            // If the first one is a treeviewitem we're all set 
            if (child is TreeViewItem && (child as TreeViewItem).IsSelected)
            {
                return child as TreeViewItem;
            }
            
            DependencyObject parentObject = VisualTreeHelper.GetParent(child as DependencyObject);

            while (parentObject != null && !(parentObject is TreeViewItem))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }

            // Only the nearest TreeViewItem ancestor is checked; if it is not selected, the result
            // is null even when an outer item is selected.
            if (parentObject != null && parentObject is TreeViewItem && (parentObject as TreeViewItem).IsSelected)
            {
                return parentObject as TreeViewItem;
            }
            else
            {
                return null;
            }
        }

        public void MakeNonEditable()
        {
            _textBlock.Visibility = Visibility.Visible;
            _textBox.Visibility = Visibility.Collapsed;
            _textBlock.Focus();
        }

        public void MakeEditable()
        {
            _textBlock.Visibility = Visibility.Collapsed;
            _textBox.Visibility = Visibility.Visible;
            _textBox.Focus();
        }

        /// <summary>
        /// Stores the control that later saves need, then opens the editor.
        /// </summary>
        public void EditNode(PendingChangesControl control)
        {
            this.control = control;
            MakeEditable();
        }
    }
}
