/*
 * WPF command handler for opening feeds from a tree view. Execute opens every selected
 * FeedTreeItem through FeedHelper. CanExecute checks only the tree's SelectedItem.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.feeds.view;

namespace com.ibm.team.feeds.handlers
{
    class OpenFeedCommandHandler
    {
        private CustomTreeView parent = null;
        private IFeedsToolWindowProvider provider = null;

        /// <summary>
        /// If parent is not a CustomTreeView it becomes null: Execute does nothing and the command
        /// stays disabled. If the sender is not a provider, null is passed on to FeedHelper.
        /// </summary>
        public OpenFeedCommandHandler(object sender, TreeView parent)
        {
            this.parent = parent as CustomTreeView;
            if( sender is IFeedsToolWindowProvider )
            {
                this.provider = sender as IFeedsToolWindowProvider;
            }
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (parent != null)
            {
                List<object> items = parent.GetSelectedItems();
                if (items.Count > 0)
                {
                    TreeItem treeItem;
                    foreach (object item in items)
                    {
                        treeItem = item as TreeItem;
                        // Items in a multi-selection that are not feeds are skipped.
                        if( treeItem != null && treeItem is FeedTreeItem )
                        {
                            FeedHelper.OpenSelectedFeed(treeItem, provider);
                        }
                    }
                }
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (parent != null)
            {
                // Looks only at the single SelectedItem, not at GetSelectedItems, so whether the
                // command is enabled depends on that one item.
                TreeItem treeItem = parent.SelectedItem as TreeItem;
                if( treeItem != null && treeItem is FeedTreeItem )
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }
    }
}
