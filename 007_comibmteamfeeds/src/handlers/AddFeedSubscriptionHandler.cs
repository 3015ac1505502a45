/*
 * Handles the new feed subscription command: it creates an empty channel, lets the user fill it in
 * a modal properties dialog, and registers and loads the channel only when the dialog is accepted.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.view;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.feeds.handlers
{
    /// <summary>
    /// Subscribes to a feed the user names in the feed properties dialog, and loads it.
    /// </summary>
    class AddFeedSubscriptionHandler
    {
        private readonly TreeView parent;

        public AddFeedSubscriptionHandler(TreeView parent)
        {
            this.parent = parent;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Channel channel = FeedFactory.DefaultInstance().CreateChannel();
            FeedsPreferenceDialog dialog = new FeedsPreferenceDialog(channel, true);
            // ShowModalDialog gives a nullable bool, so both cancel (false) and no result (null)
            // leave the new channel unregistered.
            if (WPFUtil.ShowModalDialog(dialog) == true)
            {
                FeedHelper.AddFeed(channel);
                FeedHelper.RefreshFeed(channel);
            }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
