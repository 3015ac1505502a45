namespace com.ibm.team.repository.common {
    using System;

    /// <summary>
    /// Checks a repository URI that a user typed or pasted.
    /// </summary>
    public static class RepositoryUtils {
        /// <summary>
        /// NO_ERROR with the host name and port of an absolute http(s) URI; INVALID_URI when the
        /// text is no such URI, INVALID_HOST_PART when its host is not a valid host name or
        /// address. The host is empty and the port -1 unless the result is NO_ERROR.
        /// </summary>
        public static RepositoryParseResult ParseRepositoryURI(String repositoryURI, out String hostName, out int port) {
            hostName = String.Empty;
            port = -1;
            Uri uri;
            if (String.IsNullOrEmpty(repositoryURI) || !Uri.TryCreate(repositoryURI.Trim(), UriKind.Absolute, out uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
                return RepositoryParseResult.INVALID_URI;
            }
            if (Uri.CheckHostName(uri.Host) == UriHostNameType.Unknown) {
                return RepositoryParseResult.INVALID_HOST_PART;
            }
            hostName = uri.Host;
            port = uri.Port;
            return RepositoryParseResult.NO_ERROR;
        }
    }
}
