using System;
using System.Net;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.transport;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    /// <summary>
    /// Reads web resources for one repository with the Accept header, OSLC version and cookie
    /// last set on it. Without a cookie of its own it sends the repository's session cookies,
    /// when there is a session.
    /// </summary>
    internal class GenericWebService : IGenericWebService, IXMLContentService
    {
        private readonly ITeamRepository repository;
        private readonly RepositoryRestInvocationProxy.AcquireCookieContainer acquireCookieContainer;
        private string accept;
        private string oslcVersion;
        private string cookie;

        internal GenericWebService(ITeamRepository repository, RepositoryRestInvocationProxy.AcquireCookieContainer acquireCookieContainer, string accept)
        {
            this.repository = repository;
            this.acquireCookieContainer = acquireCookieContainer;
            this.accept = accept;
        }

        public void setAcceptHeader(string accept)
        {
            this.accept = accept;
        }

        public void setOslcVersion(string version)
        {
            oslcVersion = version;
        }

        public void setCookie(string cookie)
        {
            this.cookie = cookie;
        }

        public byte[] getContent(string url)
        {
            CookieContainer cookies = null;
            if (String.IsNullOrEmpty(cookie))
            {
                try
                {
                    cookies = acquireCookieContainer(repository);
                }
                catch (AuthenticationRequiredException)
                {
                    // Not logged in: the resource is asked for without a session.
                }
            }
            HttpWebRequest request = HttpTransport.CreateRequest(repository, "GET", HttpTransport.ResolveURI(repository, url), cookies);
            if (!String.IsNullOrEmpty(cookie))
            {
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            }
            request.Accept = accept;
            if (oslcVersion != null)
            {
                request.Headers["OSLC-Core-Version"] = oslcVersion;
            }
            return HttpTransport.Send(request, null, null, null, null);
        }
    }
}
