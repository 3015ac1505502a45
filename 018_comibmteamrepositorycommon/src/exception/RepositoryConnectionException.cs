namespace com.ibm.team.repository.common.exception {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A call could not reach the repository as the logged-in user; Repository is the repository
    /// that the call went to, so that a caller can log in to it again.
    /// </summary>
    [Serializable]
    public class RepositoryConnectionException : TeamRepositoryException {
        public RepositoryConnectionException(String message) : base(message) { }

        public RepositoryConnectionException(String message, Exception cause) : base(message, cause) { }

        protected RepositoryConnectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        [NonSerialized]
        private ITeamRepository repository;

        public ITeamRepository Repository {
            get { return repository; }
            set { repository = value; }
        }
    }
}
