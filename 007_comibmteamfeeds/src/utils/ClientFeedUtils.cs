using com.ibm.team.feeds.model;
using com.ibm.team.repository.client;
using com.ibm.team.repository;
using com.ibm.team.repository.common;

namespace com.ibm.team.feeds.utils
{
    /// <summary>
    /// What the feeds need to know of the user logged in to a feed's repository: the user id that
    /// takes the place of {$user} in feed URLs, and the contributor item id that the relation tags
    /// of a news item (owner, creator, modifier, subscriber_n, consumer_n) name.
    /// </summary>
    public class ClientFeedUtils
    {
        public static readonly ClientFeedUtils INSTANCE = new ClientFeedUtils();

        private ClientFeedUtils()
        {
        }

        /// <summary>
        /// The user id logged in to the repository of that URI, or null while it is not connected.
        /// </summary>
        public string GetCurrentUserForRepository(string repositoryId)
        {
            ITeamRepository repository = ConnectionManager.DefaultInstance.GetRepository(repositoryId);
            if (repository == null)
            {
                return null;
            }
            Contributor contributor = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repository);
            return contributor != null ? contributor.UserId : repository.ConnectionInfo.UserName;
        }

        /// <summary>
        /// The item id of the user logged in to the repository of the item's feed, or null.
        /// </summary>
        public string GetCurrentContributorId(NewsItem item)
        {
            ITeamRepository repository = item.getChannel() != null ? ConnectionManager.DefaultInstance.GetRepository(item.getChannel().Info.RepositoryId) : null;
            Contributor contributor = repository != null ? TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(repository) : null;
            return contributor != null ? contributor.ItemId : null;
        }

        /// <summary>
        /// How the news item relates to the user: owner, creator, modifier, subscriber or consumer,
        /// in that order of precedence; null when it names the user in none of them.
        /// </summary>
        public string getRelation(NewsItem item)
        {
            string me = GetCurrentContributorId(item);
            if (me == null)
            {
                return null;
            }
            foreach (string relation in new[] { FeedsConstants.CUSTOM_TAG_OWNER, FeedsConstants.CUSTOM_TAG_CREATOR, FeedsConstants.CUSTOM_TAG_MODIFIER })
            {
                if (me.Equals(item.getCustomAttribute(FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, relation)))
                {
                    return relation;
                }
            }
            if (IsListed(item, me, FeedsConstants.CUSTOM_TAG_SUBSCRIBER_COUNT, FeedsConstants.CUSTOM_TAG_SUBSCRIBER_INDEXED))
            {
                return FeedsConstants.SUBJREL_SUBSCRIBER;
            }
            if (IsListed(item, me, FeedsConstants.CUSTOM_TAG_CONSUMER_COUNT, FeedsConstants.CUSTOM_TAG_CONSUMER_INDEXED))
            {
                return FeedsConstants.SUBJREL_CONSUMER;
            }
            return null;
        }

        public bool IsCreator(NewsItem item)
        {
            string me = GetCurrentContributorId(item);
            return me != null && me.Equals(item.getCustomAttribute(FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, FeedsConstants.CUSTOM_TAG_CREATOR));
        }

        /// <summary>
        /// True when one of the indexed tags (e.g. subscriber_0 up to subscriber_count - 1) names
        /// the contributor.
        /// </summary>
        private static bool IsListed(NewsItem item, string contributorId, string countTag, string indexedTag)
        {
            int count;
            int.TryParse(item.getCustomAttribute(FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, countTag), out count);
            for (int i = 0; i < count; i++)
            {
                if (contributorId.Equals(item.getCustomAttribute(FeedsConstants.FEED_EXTENSION_NAMESPACE_URI, indexedTag + i)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
