/*
 * Fills the form from a channel and, on OK, writes the edited values back into that same channel
 * object, so the caller sees them through its own reference. All three numeric fields must parse
 * before any value is stored. LaunchFeedPreferenceDialog opens an existing feed's properties and
 * calls FeedHelper.EditChannel only after OK. With isNew true, OK also links the feed to a
 * connected repository when its URL lies in one.
 */
using System.Windows;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.resources;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.feeds.view
{
    /// <summary>
    /// Edits a feed's title, URL, update interval (minutes), item and age limits and whether it
    /// loads at start. OK writes the values to the channel; a new feed belongs to the connected
    /// repository its URL lies in.
    /// </summary>
    public partial class FeedsPreferenceDialog : Window
    {
        private readonly Channel channel;
        private readonly bool isNew;

        public FeedsPreferenceDialog(Channel channel, bool isNew)
        {
            InitializeComponent();
            this.channel = channel;
            this.isNew = isNew;
            Title = isNew ? FeedsResources.NewFeedSubscription_Title : FeedsResources.FeedProperties_Title;
            TitleBox.Text = channel.getTitle();
            UrlBox.Text = channel.getUrl();
            IntervalBox.Text = channel.getUpdateInterval().ToString();
            LimitItemsCheck.IsChecked = channel.IsLimitItem;
            ItemLimitBox.Text = channel.getItemLimit().ToString();
            LimitAgeCheck.IsChecked = channel.IsLimitAge;
            AgeLimitBox.Text = channel.getAgeLimit().ToString();
            LoadOnStartupCheck.IsChecked = channel.IsLoadOnStartup;
        }

        /// <summary>
        /// Shows the properties of the feed; OK stores them and reloads the feed.
        /// </summary>
        public static void LaunchFeedPreferenceDialog(DependencyObject parent, Channel channel)
        {
            FeedsPreferenceDialog dialog = new FeedsPreferenceDialog(channel, false);
            // With no parent, or a parent that is in no window, the dialog is shown without an
            // owner.
            Window owner = parent != null ? Window.GetWindow(parent) : null;
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            if (WPFUtil.ShowModalDialog(dialog) == true)
            {
                FeedHelper.EditChannel(channel);
            }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // All three parses are checked before any setter runs, so one bad field (e.g. an
            // interval of "10m") never leaves the channel half changed. Returning without setting
            // DialogResult keeps the dialog open for another try.
            int interval, itemLimit;
            long ageLimit;
            if (!int.TryParse(IntervalBox.Text, out interval) || !int.TryParse(ItemLimitBox.Text, out itemLimit) || !long.TryParse(AgeLimitBox.Text, out ageLimit))
            {
                MessageDialog.Error(this, Title, FeedsResources.FeedProperties_InvalidNumber);
                return;
            }
            string url = UrlBox.Text.Trim();
            if (url != channel.getUrl())
            {
                channel.setPreviousURL(channel.getUrl());
                channel.setUrl(url);
            }
            channel.setTitle(TitleBox.Text);
            channel.setUpdateInterval(interval);
            channel.IsLimitItem = LimitItemsCheck.IsChecked == true;
            channel.setItemLimit(itemLimit);
            channel.IsLimitAge = LimitAgeCheck.IsChecked == true;
            channel.setAgeLimit(ageLimit);
            channel.IsLoadOnStartup = LoadOnStartupCheck.IsChecked == true;
            ITeamRepository repository;
            // Only a new feed is linked to a repository. An existing feed whose URL changed keeps
            // its RepositoryId, RepositoryName and IsAutoUpdate as they were.
            if (isNew && TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(url, out repository))
            {
                channel.IsAutoUpdate = true;
                channel.Info.RepositoryId = repository.ConnectionInfo.RepositoryURI;
                channel.Info.RepositoryName = repository.ConnectionInfo.Name;
            }
            // Setting DialogResult closes the modal window with a true result; the launcher
            // compares that result with true before calling EditChannel.
            DialogResult = true;
        }
    }
}
