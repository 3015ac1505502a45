/*
 * Handles refreshing the whole feeds folder: each channel of the shared feed model is reloaded,
 * then the folder is redrawn.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.handlers
{
    /// <summary>
    /// Reloads every feed of the feeds folder and shows the folder anew.
    /// </summary>
    class RefreshFeedsFolderHandler
    {
        private readonly TreeView parent;

        public RefreshFeedsFolderHandler(TreeView parent)
        {
            this.parent = parent;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // ToArray takes a copy first, so the loop is not disturbed if the channel list changes
            // while feeds are being refreshed.
            foreach (Channel channel in FeedModel.DefaultInstance.GetChannels().GetInternalContents().ToArray())
            {
                FeedHelper.RefreshFeed(channel);
            }
            FeedHelper.RefreshFeedsFolder();
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; with no feeds the loop does nothing and only the folder is redrawn.
            e.CanExecute = true;
        }
    }
}
