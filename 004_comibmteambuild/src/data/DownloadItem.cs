using com.ibm.team.build.client.wrappers;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// A file of a build result (a log): stored content to download from the repository, or else
    /// a URL to open.
    /// </summary>
    public class DownloadItem
    {
        /// <summary>
        /// From a log contribution: its file name, label, component, content and link.
        /// </summary>
        public DownloadItem(BuildResultContributionWrapper contribution)
        {
            Name = contribution.getFileNamePropVal();
            Label = contribution.Label;
            Description = contribution.ComponentName;
            ContentId = contribution.ContentId;
            ContentLength = contribution.ContentLength;
            URL = contribution.getURLPropVal();
            RepositoryURL = contribution.RepositoryURL;
        }

        public string Name { get; private set; }

        public string Label { get; private set; }

        public string Description { get; private set; }

        public string ContentId { get; private set; }

        public long ContentLength { get; private set; }

        public string URL { get; private set; }

        public string RepositoryURL { get; private set; }
    }
}
