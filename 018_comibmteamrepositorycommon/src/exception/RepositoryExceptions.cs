namespace com.ibm.team.repository.common.exception {
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using com.ibm.team.repository.common.resources;

    /// <summary>
    /// The server wants the user to log in (again): there is no session, or it has ended.
    /// </summary>
    [Serializable]
    public class AuthenticationRequiredException : RepositoryConnectionException {
        public AuthenticationRequiredException() : base(RepositoryCommonResources.AuthenticationRequired) { }

        public AuthenticationRequiredException(Exception cause) : base(RepositoryCommonResources.AuthenticationRequired, cause) { }

        protected AuthenticationRequiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// No connection of the client is to the repository of the given URL; the message lists the
    /// repositories that are known.
    /// </summary>
    [Serializable]
    public class UnknownRepositoryException : TeamRepositoryException {
        public UnknownRepositoryException(String repositoryURL, ITeamRepository[] knownRepositories)
            : base(Describe(repositoryURL, knownRepositories)) {
        }

        protected UnknownRepositoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        private static String Describe(String repositoryURL, ITeamRepository[] knownRepositories) {
            List<String> known = new List<String>();
            if (knownRepositories != null) {
                foreach (ITeamRepository repository in knownRepositories) {
                    known.Add(repository.ConnectionInfo.RepositoryURI);
                }
            }
            return String.Format(RepositoryCommonResources.UnknownRepositoryUrl, repositoryURL) + " "
                + String.Format(RepositoryCommonResources.KnownRepositories, String.Join(", ", known.ToArray()));
        }
    }
}
