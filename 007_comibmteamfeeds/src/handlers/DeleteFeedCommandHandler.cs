/*
 * Deletes the feeds selected in a feeds tree after asking the user to confirm each one.
 * CmdCanExecute enables the command only when the tree's current item is a feed, while CmdExecuted
 * walks every selected item and shows one OK/Cancel dialog per feed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.resources;
using System.Windows.Controls;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.feeds.handlers
{
    public class DeleteFeedCommandHandler
    {
        private readonly CustomTreeView parent;

        public DeleteFeedCommandHandler(TreeView parent)
        {
            // The as-cast leaves parent null for a tree view that is not a CustomTreeView; the
            // command then stays disabled and execution does nothing.
            this.parent = parent as CustomTreeView;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (this.parent != null)
            {
                List<Object> selections = this.parent.GetSelectedItems();
                if (selections.Count > 0)
                {
                    foreach (Object selection in selections)
                    {
                        TreeItem item = selection as TreeItem;
                        if (item != null && item is FeedTreeItem)
                        {
                            Channel handle = item.Handle as Channel;
                            string msg = string.Format(FeedsResourceProvider.Delete_Feed_Dialog_Box_Msg, handle.getTitle());
                            // Cancel is the default result, so only an explicit OK deletes;
                            // selections that are not feeds are skipped without a prompt.
                            MessageBoxResult result = MessageDialog.OkCancel(this.parent, FeedsResourceProvider.Delete_Feed, msg, MessageBoxResult.Cancel);
                            if (result == MessageBoxResult.OK)
                            {
                                FeedHelper.DeleteFeed(handle);
                            }
                        }
                    }
                }
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.parent != null)
            {
                Object selection = parent.SelectedItem as TreeItem;
                if (selection != null && selection is FeedTreeItem)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }
    }
}
