using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.feeds.wrappers
{
    /// <summary>
    /// The feeds folder (of a repository, or of all when the URL is null) as a selection for
    /// context menu contributions: parts add to it the feeds they can subscribe to.
    /// </summary>
    public class FeedFolderObjectWrapper : Wrapper
    {
        private readonly string repositoryURL;

        public FeedFolderObjectWrapper(string repositoryURL)
        {
            this.repositoryURL = repositoryURL;
        }

        public override string RepositoryURL
        {
            get { return repositoryURL; }
        }
    }
}
