/*
 * Holds the routed UI commands of the feeds as static, shared instances. A RoutedUICommand carries
 * its display text, a name and its owning type, and WPF routing matches bindings to the command
 * object itself. So code must use these fields and not build new commands with the same name.
 */
using System.Windows.Input;

namespace com.ibm.team.feeds.commands
{
    /// <summary>
    /// The commands of the feeds in the team artifacts tree and the feeds view.
    /// </summary>
    public static class FeedsCommands
    {
        /// <summary>
        /// The first argument is the text shown for the command; the second is its name, taken from
        /// FeedsConstants.
        /// </summary>
        public static readonly RoutedUICommand NewTeamEventSubscription = new RoutedUICommand("New Team Event Subscription...", FeedsConstants.NEW_TEAM_EVENT_SUBSCRIPTION, typeof(FeedsCommands));
        public static readonly RoutedUICommand RefreshFeedsFolder = new RoutedUICommand("Refresh", FeedsConstants.REFRESH, typeof(FeedsCommands));
        public static readonly RoutedUICommand OpenFeed = new RoutedUICommand("Open", FeedsConstants.OPEN, typeof(FeedsCommands));
        public static readonly RoutedUICommand MarkFeedRead = new RoutedUICommand("Mark as Read", FeedsConstants.MARK_READ, typeof(FeedsCommands));
        public static readonly RoutedUICommand DeleteFeed = new RoutedUICommand("Delete", FeedsConstants.DELETE, typeof(FeedsCommands));
        /// <summary>
        /// This command's name is a literal string, not a FeedsConstants value.
        /// </summary>
        public static readonly RoutedUICommand RefreshFeed = new RoutedUICommand("Refresh Feed", "RefreshFeed", typeof(FeedsCommands));
        public static readonly RoutedUICommand OpenFeedProperties = new RoutedUICommand("Properties", FeedsConstants.PROPERTIES, typeof(FeedsCommands));
        public static readonly RoutedUICommand AddNewFeedSubscription = new RoutedUICommand("New Feed Subscription...", FeedsConstants.NEW_FEED_SUBSCRIPTION, typeof(FeedsCommands));
    }
}
