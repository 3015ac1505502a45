/*
 * Opens the preference dialog for the feed selected in a feeds tree. The command is enabled only
 * when exactly one item is selected and it is a feed; execution then reads the tree's current
 * item, takes its Channel handle and launches the dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.feeds.view;
using System.Windows.Controls;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.handlers
{
    public class OpenFeedPropertiesHandler
    {
        private readonly CustomTreeView parent;

        public OpenFeedPropertiesHandler(TreeView parent)
        {
            this.parent = parent as CustomTreeView;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if ((this.parent != null || !(sender is DependencyObject)))
            {
                Object selection = parent.SelectedItem as TreeItem;
                if (selection != null && selection is FeedTreeItem)
                {
                    Channel channel = ((FeedTreeItem)selection).Handle as Channel;
                    if (channel != null)
                    {
                        // sender as DependencyObject yields null when sender is not one, and the
                        // dialog then receives null.
                        FeedsPreferenceDialog.LaunchFeedPreferenceDialog(sender as DependencyObject, channel);
                    }
                }
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (parent != null)
            {
                List<Object> items = parent.GetSelectedItems();
                // Two or more selections disable the command, even when all of them are feeds.
                if (items.Count == 1 && items[0] is FeedTreeItem)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }
    }
}
