using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// The feeds the user subscribes to, as the feed manager keeps them and the views list them.
    /// </summary>
    public class FeedModel
    {
        private static readonly FeedModel instance = new FeedModel();

        private readonly Channels channels = new ChannelsImpl();

        public static FeedModel DefaultInstance
        {
            get { return instance; }
        }

        public Channels GetChannels()
        {
            return channels;
        }
    }
}
