/*
 * Handles reloading the feeds selected in a tree view; it needs a CustomTreeView for the multiple
 * selection and skips selected items that are not feeds.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.feeds.handlers
{
    /// <summary>
    /// Reloads the selected feeds.
    /// </summary>
    class RefreshFeedItemHandler
    {
        private readonly CustomTreeView parent;

        public RefreshFeedItemHandler(TreeView parent)
        {
            this.parent = parent as CustomTreeView;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (parent != null)
            {
                foreach (object item in parent.GetSelectedItems())
                {
                    if (item is FeedTreeItem)
                    {
                        FeedHelper.RefreshFeed(((FeedTreeItem)item).Handle as Channel);
                    }
                }
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the focused item is a feed; unlike marking read, no unread news is
            // needed.
            e.CanExecute = parent != null && parent.SelectedItem is FeedTreeItem;
        }
    }
}
