/*
 * Defines string constants for one shared spelling of a feed news item's keys: category,
 * repository URI, item, workspace ID and name, component, stream, resource URL and news link.
 */
namespace com.ibm.team.feeds.utils
{
    public static class FeedNewsItemParmKeys
    {
        public const string CATEGORY = "category";
        public const string REPOSITORY_URI = "repositoryUri";
        public const string ITEM_ID = "itemId";
        public const string WORKSPACE_ID = "workspaceId";
        public const string WORKSPACE_NAME = "workspaceName";
        public const string COMPONENT_ID = "componentId";
        public const string STREAM_ID = "streamId";
        public const string RESOURCE_URL = "resourceURL";
        public const string NEWS_LINK = "newsLink";
    };
}
