/*
 * Handles the mark-as-read command for feeds in a tree view: running it acts on every selected
 * feed, while its enabled state looks only at the focused item.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.feeds.handlers
{
    /// <summary>
    /// Marks all the news of the selected feeds read; enabled while the focused feed has unread
    /// news.
    /// </summary>
    class MarkFeedReadCommandHandler
    {
        private readonly CustomTreeView parent;

        public MarkFeedReadCommandHandler(TreeView parent)
        {
            // The cast gives null for a tree view that is not a CustomTreeView; then running does
            // nothing and the command stays disabled.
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
                        FeedHelper.MarkAllNewsRead(((FeedTreeItem)item).Handle as Channel);
                    }
                }
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FeedTreeItem item = parent != null ? parent.SelectedItem as FeedTreeItem : null;
            Channel channel = item != null ? item.Handle as Channel : null;
            // A focused item that is not a feed, or a feed with no unread news, disables the
            // command, even when other selected feeds have unread news.
            e.CanExecute = channel != null && channel.getUnreadCount() > 0;
        }
    }
}
