using System;

namespace com.ibm.team.feeds.impl
{
    /// <summary>
    /// The images this assembly carries under src/resources/images, by file name.
    /// </summary>
    public static class FeedImagePool
    {
        public const string NEWS_ICON = "news.gif";

        public static Uri GetImageUri(string name)
        {
            return new Uri("pack://application:,,,/com.ibm.team.feeds;component/src/resources/images/" + name, UriKind.Absolute);
        }
    }
}
