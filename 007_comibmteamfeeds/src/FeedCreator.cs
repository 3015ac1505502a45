using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Web;
using System.Xml;
using com.ibm.team.feeds.dto.rest;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.resources;
using com.ibm.team.feeds.rest;
using com.ibm.team.feeds.utils;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// Reads a channel's feed from the feed service of the channel's repository, as the user
    /// logged in to it ({$user} in the URL becomes the user's id). A feed of that service is asked
    /// for by its provider (build, team, work items); any other URL is handed to the service whole.
    /// The answer may be Atom 1.0 or RSS 2.0.
    /// </summary>
    public class FeedCreator
    {
        private readonly Channel fChannel;

        public FeedCreator(Channel channel)
        {
            fChannel = channel;
        }

        public SyndicationFeed parseFeed(IProgressMonitor monitor)
        {
            string repositoryId = fChannel.Info.RepositoryId;
            ITeamRepository repository = ConnectionManager.DefaultInstance.GetRepository(repositoryId);
            if (repository == null)
            {
                throw new TeamRepositoryException(string.Format(FeedsResources.FeedCreator_NotConnected, repositoryId));
            }
            string url = fChannel.getUrl().Replace(FeedsConstants.USER_VARIABLE, FeedsUtils.EncodeURLPart(ClientFeedUtils.INSTANCE.GetCurrentUserForRepository(repositoryId)));
            IFeedsContentService service = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository).GetModeledRestServiceInterface<IFeedsContentService>();
            byte[] content = GetContent(service, repository.ConnectionInfo.RepositoryURI, url);
            ProgressMonitorUtil.CheckCancel(monitor);
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(new MemoryStream(content), settings))
            {
                return SyndicationFeed.Load(reader);
            }
        }

        private static byte[] GetContent(IFeedsContentService service, string repositoryUri, string url)
        {
            string servicePrefix = repositoryUri + FeedsConstants.SERVICE + FeedsConstants.URI_SEPARATOR + FeedsConstants.FEED_SERVICE_NAME + FeedsConstants.URI_PARAMETER_SEPARATOR;
            if (url.StartsWith(servicePrefix))
            {
                NameValueCollection query = HttpUtility.ParseQueryString(url.Substring(servicePrefix.Length));
                string provider = query[FeedsConstants.PROVIDER_NAME];
                if (provider == FeedsConstants.PROVIDER_BUILD)
                {
                    return service.getFeedContent(Fill(new ParmsGetContentForBuildFeed(), query));
                }
                if (provider == FeedsConstants.PROVIDER_TEAM)
                {
                    return service.getFeedContent(Fill(new ParmsGetContentForTeamFeed(), query));
                }
                if (provider == null && query[FeedsConstants.ITEM_TYPE_NAME] == FeedsConstants.PROVIDER_WORKITEM)
                {
                    return service.getFeedContent(Fill(new ParmsGetContentForWorkitemFeed(), query));
                }
            }
            return service.getContentFromUrl(new ParmsGetContentFromUrl { url = url });
        }

        /// <summary>
        /// Each field of the parameters takes the query parameter of its name.
        /// </summary>
        private static T Fill<T>(T parms, NameValueCollection query)
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                field.SetValue(parms, query[field.Name]);
            }
            return parms;
        }
    }
}
