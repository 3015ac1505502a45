using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.client.operations
{
    /// <summary>
    /// A change request's server asked for an OAuth login: URL is its login page, itemURL the
    /// change request and ConsumerRepo the repository whose proxy reached it. The caller logs
    /// the user in there and tries again.
    /// </summary>
    public class OslcLoginFailedException : Exception
    {
        public OslcLoginFailedException(string url, string itemURL, string consumerRepo)
            : base(url)
        {
            URL = url;
            this.itemURL = itemURL;
            ConsumerRepo = consumerRepo;
        }

        public string URL { get; private set; }

        public readonly string itemURL;

        public string ConsumerRepo { get; private set; }
    }

    /// <summary>
    /// The requests to change requests (OSLC resources) of other servers, which go through the
    /// proxy of the change sets' repository ({repository}proxy?uri={resource}).
    /// </summary>
    public static class ChangeRequestUtils
    {
        public const string OAUTH_URL_HEADER = "X-jazz-web-oauth-url";

        public static string ProxyUrl(string repositoryUrl, string uri, string oauthKeys)
        {
            string url = repositoryUrl + (repositoryUrl.EndsWith("/") ? "" : "/") + "proxy?uri=" + Uri.EscapeDataString(uri);
            return String.IsNullOrEmpty(oauthKeys) ? url : url + "&" + oauthKeys;
        }

        /// <summary>
        /// The OAuth tokens (a query string) that the login page gives to the session of the
        /// cookie.
        /// </summary>
        public static string GetOAuthTokens(string oauthUri, string cookie)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(oauthUri);
            request.Headers[HttpRequestHeader.Cookie] = cookie;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Trim();
            }
        }

        /// <summary>
        /// The content of the resource read through the repository's proxy with the tokens; empty
        /// when it cannot be read.
        /// </summary>
        public static byte[] GetData(string repositoryUrl, string uri, string token, string contentType)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ProxyUrl(repositoryUrl, uri, token));
                request.Accept = contentType;
                using (WebResponse response = request.GetResponse())
                using (MemoryStream content = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(content);
                    return content.ToArray();
                }
            }
            catch (WebException)
            {
                return new byte[0];
            }
        }

        public static void TryRemoveBackLink(DependencyObject parent, string repositoryUrl, string changeRequestUri, string changeSetItemId)
        {
            TryRemoveBackLink(parent, repositoryUrl, changeRequestUri, changeSetItemId, null);
        }

        /// <summary>
        /// Removes from the change request the links back to the change set (the elements whose
        /// resource names the change set): reads its RDF/XML and writes it back without them.
        /// OslcLoginFailedException when its server asks for a login first.
        /// </summary>
        public static void TryRemoveBackLink(DependencyObject parent, string repositoryUrl, string changeRequestUri, string changeSetItemId, string oauthKeys)
        {
            string url = ProxyUrl(repositoryUrl, changeRequestUri, oauthKeys);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            HttpWebRequest get = (HttpWebRequest)WebRequest.Create(url);
            get.Accept = "application/rdf+xml";
            get.Headers["OSLC-Core-Version"] = "2.0";
            using (WebResponse response = Send(get, repositoryUrl, changeRequestUri))
            {
                document.Load(response.GetResponseStream());
            }
            List<XmlElement> backLinks = document.GetElementsByTagName("*").OfType<XmlElement>()
                .Where(e => e.GetAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#").Contains(changeSetItemId)).ToList();
            if (backLinks.Count == 0)
            {
                return;
            }
            backLinks.ForEach(e => e.ParentNode.RemoveChild(e));
            HttpWebRequest put = (HttpWebRequest)WebRequest.Create(url);
            put.Method = "PUT";
            put.ContentType = "application/rdf+xml";
            put.Headers["OSLC-Core-Version"] = "2.0";
            byte[] body = Encoding.UTF8.GetBytes(document.OuterXml);
            using (Stream stream = put.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            Send(put, repositoryUrl, changeRequestUri).Close();
        }

        private static WebResponse Send(HttpWebRequest request, string repositoryUrl, string changeRequestUri)
        {
            try
            {
                return request.GetResponse();
            }
            catch (WebException e)
            {
                string login = e.Response == null ? null : e.Response.Headers[OAUTH_URL_HEADER];
                if (!String.IsNullOrEmpty(login))
                {
                    throw new OslcLoginFailedException(login, changeRequestUri, repositoryUrl);
                }
                throw;
            }
        }

        /// <summary>
        /// The link item named by a link's extra information (&lt;link uri="..."/&gt;); null when
        /// there is none.
        /// </summary>
        public static string GetLinkItemId(string targetExtraInfo)
        {
            if (String.IsNullOrEmpty(targetExtraInfo))
            {
                return null;
            }
            XmlDocument extraInfo = new XmlDocument();
            extraInfo.XmlResolver = null;
            extraInfo.LoadXml(targetExtraInfo);
            XmlAttribute uri = extraInfo.DocumentElement.Attributes["uri"];
            return uri == null ? null : uri.Value;
        }
    }

    /// <summary>
    /// Removes the links of change sets to the change requests that the user picked: first the
    /// change request's link back to the change set, then the change set's link. Suffix holds
    /// the OAuth tokens once the user logged in to the change request's server.
    /// </summary>
    public class RemoveChangeRequestOperation : AbstractOperation
    {
        private readonly DependencyObject parent;
        private readonly ScmChangeSetList changeSets;
        private readonly List<ScmOslcLink> links;
        private readonly string repositoryUrl;
        private readonly string title;

        public RemoveChangeRequestOperation(DependencyObject parent, ScmChangeSetList changeSets, List<ScmOslcLink> links, string repositoryUrl, string title)
        {
            this.parent = parent;
            this.changeSets = changeSets;
            this.links = links ?? new List<ScmOslcLink>();
            this.repositoryUrl = repositoryUrl;
            this.title = title;
        }

        public string Suffix { get; set; }

        public override bool Run(IProgressMonitor monitor)
        {
            ScmChangeSet[] sets = changeSets == null || changeSets.ChangeSets == null ? new ScmChangeSet[0] : changeSets.ChangeSets;
            monitor = ProgressMonitorUtil.BeginWork(monitor, title, Math.Max(sets.Length, 1));
            try
            {
                foreach (ScmChangeSet changeSet in sets)
                {
                    foreach (ScmOslcLink link in (changeSet.OslcLinks ?? new ScmOslcLink[0]).Where(l => links.Any(r => r.TargetUri == l.TargetUri)))
                    {
                        ProgressMonitorUtil.CheckCancel(monitor);
                        ChangeRequestUtils.TryRemoveBackLink(parent, repositoryUrl, link.TargetUri, changeSet.ItemId, Suffix);
                        FilesystemClient.DefaultInstance.RemoveChangeRequest(repositoryUrl, changeSet.ItemId, ChangeRequestUtils.GetLinkItemId(link.TargetExtraInfo),
                            link.TargetUri, true, new NullProgressMonitor());
                    }
                    monitor.Worked(1);
                }
                return true;
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
