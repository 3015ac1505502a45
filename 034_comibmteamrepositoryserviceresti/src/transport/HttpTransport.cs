using System;
using System.IO;
using System.Net;
using System.Text;
using com.ibm.team.foundation.core.encryption;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.common.util;

namespace com.ibm.team.repository.transport
{
    /// <summary>
    /// Sends one HTTP request to the server of a repository and turns a refusal into the
    /// exceptions that the callers catch.
    /// </summary>
    public static class HttpTransport
    {
        /// <summary>
        /// Set by the server on a refusal when an OSLC provider wants its own sign-in.
        /// </summary>
        public const string OAUTH_URL_HEADER = "X-jazz-web-oauth-url";

        private const int BUFFER_SIZE = 65536;

        /// <summary>
        /// An absolute http(s) URL stays as it is; anything else is a path relative to the
        /// repository URI.
        /// </summary>
        public static string ResolveURI(ITeamRepository repository, string target)
        {
            Uri uri;
            if (Uri.TryCreate(target, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return target;
            }
            return RepositoryURIUtil.WithSeparator(repository.ConnectionInfo.RepositoryURI) + target;
        }

        /// <summary>
        /// The request goes through the connection's proxy, presents the client certificate when
        /// the connection logs in with one, and gives up after ConnectionTimeout seconds when that
        /// is set.
        /// </summary>
        public static HttpWebRequest CreateRequest(ITeamRepository repository, string method, string uri, CookieContainer cookies)
        {
            TeamRepositoryConnectionInfo info = repository.ConnectionInfo;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.CookieContainer = cookies;
            request.Proxy = info.OptionalProxy;
            if (info.ConnectionTimeout > 0)
            {
                request.Timeout = info.ConnectionTimeout * 1000;
            }
            if (info.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.SSL_CERTIFICATE)
            {
                request.ClientCertificates.Add(CertificateUtil.GetCertificate(info.CertificateLocation, info.CertificatePassword));
            }
            else if (info.AuthType == TeamRepositoryConnectionInfo.AuthenticationType.SMARTCARD)
            {
                request.ClientCertificates.Add(CertificateUtil.GetCertificateFromPersonalStore(info.SmartCardAlias));
            }
            return request;
        }

        /// <summary>
        /// Writes the body, when there is one, and returns the answer. With a reporter the answer
        /// is handed to it piece by piece and null is returned.
        /// </summary>
        public static byte[] Send(HttpWebRequest request, string body, string contentType, IProgressMonitor monitor, IBytesReporter reporter)
        {
            try
            {
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    request.ContentType = contentType;
                    request.ContentLength = bytes.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                else if (request.Method == "POST" || request.Method == "PUT")
                {
                    request.ContentLength = 0;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    return Read(stream, monitor, reporter);
                }
            }
            catch (WebException e)
            {
                throw ToTeamRepositoryException(e);
            }
        }

        private static byte[] Read(Stream stream, IProgressMonitor monitor, IBytesReporter reporter)
        {
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[BUFFER_SIZE];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                ProgressMonitorUtil.CheckCancel(monitor);
                if (reporter == null)
                {
                    all.Write(buffer, 0, read);
                    continue;
                }
                byte[] piece = new byte[read];
                Array.Copy(buffer, piece, read);
                Exception failure;
                if (!reporter.ReportBytes(piece, out failure))
                {
                    throw new TeamRepositoryException(failure != null ? failure.Message : "The content could not be handed over.", failure);
                }
            }
            return reporter == null ? all.ToArray() : null;
        }

        /// <summary>
        /// A refusal that names an OSLC sign-in page gives OSLCTeamRepositoryException, a missing
        /// or ended session AuthenticationRequiredException, anything else a
        /// TeamRepositoryException with the server's message and the WebException as its cause.
        /// </summary>
        public static TeamRepositoryException ToTeamRepositoryException(WebException e)
        {
            HttpWebResponse response = e.Response as HttpWebResponse;
            if (response == null)
            {
                return new TeamRepositoryException(e.Message, e);
            }
            if (!String.IsNullOrEmpty(response.Headers[OAUTH_URL_HEADER]))
            {
                return new OSLCTeamRepositoryException(e.Message, response, e);
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new AuthenticationRequiredException(e);
            }
            string text;
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            return new TeamRepositoryException(String.IsNullOrEmpty(text) ? e.Message : text, e);
        }
    }
}
