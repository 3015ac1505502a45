// Part of the stand-in for the team repository server: the feed service. It answers each feed
// that the client asks for with the Atom or RSS document a test stores for it, only to the user
// the feed is asked for.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Web;

namespace stubs.RepositoryServer
{
    public class FeedService
    {
        public const string PATH = "service/com.ibm.team.repository.common.internal.IFeedService/";

        private class Feed { public string[] Parameters; public string Document; }

        private readonly List<Feed> feeds = new List<Feed>();

        public FeedService(RepositoryServer server)
        {
            server.Handle("GET", PATH + "feedContent", r => Find(r.Query, r.UserId));
            server.Handle("GET", PATH + "contentFromUrl", r =>
            {
                string url = r["url"];
                if (url == null || !url.StartsWith(server.Url))
                {
                    throw new StandInException(HttpStatusCode.NotFound, "no feed at " + url);
                }
                return Find(HttpUtility.ParseQueryString(new Uri(url).Query), r.UserId);
            });
        }

        /// <summary>
        /// The document (null: none) answers the feed requests whose query holds all these
        /// parameters, e.g. "provider=build"; it takes the place of the one stored before for them.
        /// </summary>
        public void SetFeed(string document, params string[] parameters)
        {
            lock (feeds)
            {
                feeds.RemoveAll(f => string.Join("&", f.Parameters) == string.Join("&", parameters));
                if (document != null)
                {
                    feeds.Add(new Feed { Parameters = parameters, Document = document });
                }
            }
        }

        private string Find(NameValueCollection query, string userId)
        {
            if (query["user"] != userId)
            {
                throw new StandInException(HttpStatusCode.Forbidden, "the feed of " + query["user"] + " asked for by " + userId);
            }
            lock (feeds)
            {
                Feed feed = feeds.Find(f => Array.TrueForAll(f.Parameters, p => query[p.Split('=')[0]] == p.Split('=')[1]));
                if (feed == null)
                {
                    throw new StandInException(HttpStatusCode.NotFound, "no feed for " + query);
                }
                return feed.Document;
            }
        }
    }
}
